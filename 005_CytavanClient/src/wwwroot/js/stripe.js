// Stand-in for Stripe.js (its service can't be reached here): no card form is loaded and no payment is made.
// submitToStripe returns to the page Stripe would, with the payment intent, whose check then reports it unpaid.
let standInPaymentIntent = null;

window.initStripe = (paymentIntent, email, locale, key, tertiary, grey, font, error, logo) => {
    standInPaymentIntent = paymentIntent;
    const form = document.getElementById('payment-form');
    if (form && !form.querySelector('.stripe-stand-in'))
        form.insertAdjacentHTML('afterbegin', '<p class="stripe-stand-in">Card payment is not available (Stripe stand-in): no payment will be made.</p>');
};

window.submitToStripe = returnUrl => {
    if (standInPaymentIntent) Blazor.navigateTo(returnUrl + '?payment_intent=' + encodeURIComponent(standInPaymentIntent));
};

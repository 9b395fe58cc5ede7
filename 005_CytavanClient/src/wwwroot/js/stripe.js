// Stand-in for Stripe.js (its service can't be reached here): a plain card number field stands for the payment element
// and reports its completeness to the page; the number goes nowhere and no payment is made.
// submitToStripe returns to the page Stripe would, with the payment intent, whose check then reports it unpaid.
let standInPaymentIntent = null;

// A card number is complete with 13 to 19 digits that pass Luhn's check, as Stripe's element checks it.
const standInCardComplete = digits => /^\d{13,19}$/.test(digits) && [...digits].reverse()
    .reduce((sum, d, i) => sum + (i % 2 ? (d * 2 > 9 ? d * 2 - 9 : d * 2) : +d), 0) % 10 === 0;

window.initStripe = (paymentIntent, email, locale, key, tertiary, grey, font, error, logo, dotNetReference) => {
    standInPaymentIntent = paymentIntent;
    const element = document.getElementById('payment-element');
    if (!element) return;
    element.innerHTML = '<label class="stripe-stand-in">Card number (Stripe stand-in: no payment will be made) '
        + '<input inputmode="numeric" autocomplete="off" placeholder="4242 4242 4242 4242"></label>';
    element.querySelector('input').addEventListener('input', e => dotNetReference?.invokeMethodAsync(
        'OnStripePaymentElementChanged', standInCardComplete(e.target.value.replace(/\s/g, ''))));
};

window.submitToStripe = returnUrl => {
    if (standInPaymentIntent) Blazor.navigateTo(returnUrl + '?payment_intent=' + encodeURIComponent(standInPaymentIntent));
};

// Stand-in for Google reCAPTCHA (its service can't be reached here): a plain "I'm not a robot" checkbox
// in the captcha element. Ticking it reports a response token, unticking it reports expiry.
export function googleRecaptcha(dotNetRef, element, siteKey, theme, size) {
    element.innerHTML = '';
    const label = document.createElement('label');
    label.className = `recaptcha-stand-in recaptcha-${theme} recaptcha-${size}`;
    const box = document.createElement('input');
    box.type = 'checkbox';
    box.addEventListener('change', () => box.checked
        ? dotNetRef.invokeMethodAsync('CallbackOnSuccess', `stand-in:${siteKey}:${Date.now()}`)
        : dotNetRef.invokeMethodAsync('CallbackOnExpired'));
    label.append(box, " I'm not a robot");
    element.appendChild(label);
}

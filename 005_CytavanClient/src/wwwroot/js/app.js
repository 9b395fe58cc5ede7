// The functions the client calls through IJSRuntime by global name.
window.ThemeProvider = {
    loadSkin: function (href) {
        document.getElementById('skin-stylesheet').setAttribute('href', href);
    }
};

window.ScrollToTopOfContainer = function (id, behavior) {
    const element = document.getElementById(id);
    if (element) {
        element.scrollTo({ top: 0, behavior: behavior });
    }
};

window.PlayPause = function (id) {
    const video = document.getElementById(id);
    if (video) {
        if (video.paused) video.play(); else video.pause();
    }
};

window.ShowPopover = function (popover, trigger) {
    if (!popover || !trigger) return;
    const rect = trigger.getBoundingClientRect();
    popover.style.position = 'fixed';
    popover.style.left = rect.left + 'px';
    popover.style.top = rect.bottom + 'px';
    popover.style.display = 'block';
};

window.ShowPopoverOnKeyboardFocus = function (popover, trigger) {
    if (trigger && trigger.matches(':focus-visible')) {
        window.ShowPopover(popover, trigger);
    }
};

window.HidePopover = function (popover) {
    if (popover) popover.style.display = 'none';
};

// The client tour marks the cut-out elements of its current step and clears them when it ends.
window.ClientTour = {
    setStep: function (step) {
        window.ClientTour.finish();
        (step.cutOutElements || []).forEach(function (cutOut) {
            document.querySelectorAll(cutOut.highlightedElementSelector || cutOut.elementSelector)
                .forEach(function (element) { element.classList.add('client-tour-highlight'); });
        });
    },
    finish: function () {
        document.querySelectorAll('.client-tour-highlight')
            .forEach(function (element) { element.classList.remove('client-tour-highlight'); });
    }
};

window.PlaySound = function (src, volume) {
    const audio = new Audio(src);
    audio.volume = Math.min(Math.max(volume, 0), 1);
    return audio.play().catch(() => { });
};

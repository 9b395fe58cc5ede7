// Stand-in for Matomo's tracker (the analytics service can't be reached here): keeps what it is told in
// window.MatomoProvider.events and logs it, sending nothing.
window.MatomoProvider = {
    events: [],
    record: function (kind, args) {
        this.events.push({ kind: kind, args: Array.from(args) });
        console.debug('Matomo stand-in:', kind, ...args);
    },
    initialize: function () { this.record('initialize', arguments); },
    triggerPageChange: function () { this.record('pageChange', arguments); },
    enterAbTest: function () { this.record('abTest', arguments); },
    trackEvent: function () { this.record('event', arguments); },
    trackGoal: function () { this.record('goal', arguments); },
    setCustomDimension: function () { this.record('customDimension', arguments); }
};

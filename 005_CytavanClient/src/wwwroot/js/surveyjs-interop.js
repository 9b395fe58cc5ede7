// The module SurveyJsInterop imports: SurveyJS (survey-core and survey-js-ui, loaded by index.html) renders the survey's
// JSON in the element; the answers go back to SurveyContent.OnSurveyCompleted as JSON.
export function initSurvey(elementId, content, languageShort, dotNetReference) {
    const survey = new Survey.Model(JSON.parse(content));
    survey.locale = languageShort;
    survey.onComplete.add(function (sender) {
        dotNetReference.invokeMethodAsync('OnSurveyCompleted', JSON.stringify(sender.data));
    });
    survey.render(document.getElementById(elementId));
}

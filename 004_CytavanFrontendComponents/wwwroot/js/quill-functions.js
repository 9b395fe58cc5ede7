// Blazor interop for the rich text editor (QuillService); needs lib/quill/quill.js loaded first.
window.QuillFunctions = {
    createQuill: function (element, placeholder, isReadonly, theme, parseLinks, dotNetRef) {
        const toolbar = element.parentElement.querySelector('.quill-toolbar');
        const quill = new Quill(element, {
            theme: theme,
            placeholder: placeholder,
            readOnly: isReadonly,
            formats: parseLinks ? null : ['bold', 'italic', 'underline', 'strike', 'font', 'size', 'blockquote', 'header', 'list', 'code-block', 'image'],
            modules: { toolbar: isReadonly || !toolbar ? false : toolbar }
        });
        let images = QuillFunctions.imageUrls(quill);
        quill.on('text-change', () => {
            if (!dotNetRef) return;
            dotNetRef.invokeMethodAsync('CallbackOnContentTextChange', JSON.stringify(quill.getContents()));
            dotNetRef.invokeMethodAsync('CallbackOnHtmlContentTextChange', quill.root.innerHTML);
            const now = QuillFunctions.imageUrls(quill);
            const removed = images.filter(u => !now.includes(u));
            const added = now.filter(u => !images.includes(u));
            images = now;
            if (removed.length) dotNetRef.invokeMethodAsync('CallbackOnImagesRemove', removed);
            if (added.length) dotNetRef.invokeMethodAsync('CallbackOnImagesAdd', added);
        });
    },
    imageUrls: quill => Array.from(quill.root.querySelectorAll('img'), img => img.getAttribute('src')),
    getQuillContent: element => JSON.stringify(Quill.find(element).getContents()),
    getQuillText: element => Quill.find(element).getText(),
    getQuillHTML: element => Quill.find(element).root.innerHTML,
    setQuillHTML: function (element, html) {
        const quill = Quill.find(element);
        quill.setContents(quill.clipboard.convert({ html: html ?? '' }), 'silent');
        return JSON.stringify(quill.getContents());
    },
    loadQuillContent: function (element, content) {
        const quill = Quill.find(element);
        quill.setContents(JSON.parse(content), 'silent');
        return quill.root.innerHTML;
    }
};

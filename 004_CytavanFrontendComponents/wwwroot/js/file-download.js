// Saves the file at url under fileName through a temporary link.
export function downloadFromUrl(url, fileName) {
    const link = document.createElement('a');
    link.href = url;
    link.download = fileName ?? '';
    document.body.appendChild(link);
    link.click();
    link.remove();
}

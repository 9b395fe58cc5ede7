// Stand-in for Cropper.Blazor's script: crops the centred box of the ratio from the image and scales it down.
export async function crop(src, ratio, maxWidth, maxHeight, smoothing, quality, type) {
    const img = new Image();
    img.src = src;
    try { await img.decode(); } catch { return ""; }
    let w = img.naturalWidth, h = img.naturalHeight;
    if (ratio) { if (w / h > ratio) w = h * ratio; else h = w / ratio; }
    const scale = Math.min(1, (maxWidth || w) / w, (maxHeight || h) / h);
    const canvas = document.createElement("canvas");
    canvas.width = Math.round(w * scale);
    canvas.height = Math.round(h * scale);
    const ctx = canvas.getContext("2d");
    ctx.imageSmoothingEnabled = smoothing;
    ctx.imageSmoothingQuality = quality;
    ctx.drawImage(img, (img.naturalWidth - w) / 2, (img.naturalHeight - h) / 2, w, h, 0, 0, canvas.width, canvas.height);
    return canvas.toDataURL(type);
}

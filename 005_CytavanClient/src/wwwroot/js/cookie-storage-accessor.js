export function setToken(key, value) {
    document.cookie = `${encodeURIComponent(key)}=${encodeURIComponent(value)}; path=/; SameSite=Strict`;
}

export function removeToken(key) {
    document.cookie = `${encodeURIComponent(key)}=; path=/; max-age=0; SameSite=Strict`;
}

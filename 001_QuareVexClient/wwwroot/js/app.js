// Browser functions that the client calls through IJSRuntime.
window.DownloadFile = (fileName, url) => {
    const link = document.createElement('a');
    link.href = url;
    link.download = fileName ?? '';
    link.target = '_blank';
    document.body.appendChild(link);
    link.click();
    link.remove();
};

window.downloadFileFromStream = async (fileName, streamRef) => {
    const buffer = await streamRef.arrayBuffer();
    const url = URL.createObjectURL(new Blob([buffer]));
    window.DownloadFile(fileName, url);
    URL.revokeObjectURL(url);
};

window.copyText = (text) => navigator.clipboard.writeText(text);

window.scrollToEnd = (element) => {
    if (element) element.scrollTop = element.scrollHeight;
};

window.clickButton = (selector) => document.querySelector(selector)?.click();

window.SetCookiePolicyAccepted = () => {
    document.cookie = 'CookiePolicyAccepted=true; path=/; max-age=31536000; SameSite=Lax';
};

window.GetCookiePolicyAccepted = () =>
    document.cookie.split('; ').includes('CookiePolicyAccepted=true');

// The customer proposals page's signature form shows the signer's IP address.
window.getIpAddress = () => {
    return fetch('https://jsonip.com/')
        .then((response) => response.json())
        .then((data) => {
            return data.ip
        })
};

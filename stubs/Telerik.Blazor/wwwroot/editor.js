// Stand-in for Telerik UI for Blazor (not served by any registry): TelerikEditor's tools acting on the HTML text of its textarea, at the selection (all of it when nothing is selected); each answers the new text (null when nothing changes).
const range = area => area.selectionStart === area.selectionEnd ? [0, area.value.length] : [area.selectionStart, area.selectionEnd];

export const wrap = (area, before, after) => {
    const [start, end] = range(area);
    return area.value.slice(0, start) + before + area.value.slice(start, end) + after + area.value.slice(end);
};

export const link = area => {
    const url = prompt('Link address');
    return url ? wrap(area, `<a href="${url.replace(/"/g, '&quot;')}">`, '</a>') : null;
};

export const unlink = area => {
    const [start, end] = range(area);
    return area.value.slice(0, start) + area.value.slice(start, end).replace(/<\/?a\b[^>]*>/gi, '') + area.value.slice(end);
};

// Stand-in for Telerik UI for Blazor (not served by any registry): reports whether a media query matches, now and on each change.
export const watch = (media, component) => {
    const query = matchMedia(media);
    query.addEventListener("change", e => component.invokeMethodAsync("Changed", e.matches));
    return query.matches;
};

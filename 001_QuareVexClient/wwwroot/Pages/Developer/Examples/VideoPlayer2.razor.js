// Removes what a closed modal may leave over the page (its backdrop and the body's modal state), so the video can be used again.
export function removeBackdrop() {
    document.querySelectorAll('.modal-backdrop').forEach(backdrop => backdrop.remove());
    document.body.classList.remove('modal-open');
    document.body.style.removeProperty('overflow');
}

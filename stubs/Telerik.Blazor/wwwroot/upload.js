// Stand-in for Telerik UI for Blazor (not served by any registry): opens the file picker of TelerikUpload's input.
export const openFileSelect = input => input.click();

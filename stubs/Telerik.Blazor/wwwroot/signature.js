// Stand-in for Telerik UI for Blazor (not served by any registry): draws TelerikSignature's strokes (flat x,y lists) on a canvas of the pad's size and answers it as a base64 PNG data URL.
export const toPng = (pad, background, color, width, strokes) => {
    const canvas = document.createElement('canvas');
    canvas.width = pad.clientWidth;
    canvas.height = pad.clientHeight;
    const g = canvas.getContext('2d');
    g.fillStyle = background;
    g.fillRect(0, 0, canvas.width, canvas.height);
    g.strokeStyle = color;
    g.lineWidth = width;
    g.lineCap = g.lineJoin = 'round';
    for (const s of strokes) {
        g.beginPath();
        g.moveTo(s[0], s[1]);
        for (let i = 2; i < s.length; i += 2) g.lineTo(s[i], s[i + 1]);
        g.stroke();
    }
    return canvas.toDataURL('image/png');
};

// Browser side of Canvas2DContext and Path2D (Solrotix.Canvas.Base.Canvas2D). A classic script
// that the host page loads; it keeps no state, so loading it twice does no harm.
window.solrotixCanvas = {
    // Each call is [name, ...args]: a context method of that name is called with the args, any
    // other name is a property set to the first arg. A batch runs in the order it was queued.
    draw(canvas, calls) {
        const ctx = canvas.getContext('2d');
        for (const [name, ...args] of calls) {
            if (typeof ctx[name] === 'function') {
                ctx[name](...args);
            } else {
                ctx[name] = args[0];
            }
        }
    },
    // Returned to .NET as an object reference; null makes an empty path.
    createPath2D: svgPath => svgPath ? new Path2D(svgPath) : new Path2D(),
};

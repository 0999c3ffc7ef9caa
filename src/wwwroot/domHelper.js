// The module that DomHelper.cs imports; each export takes the arguments DomHelper passes.

// Handed back to .NET as an object reference to the element itself.
export function getIJSObjectReference(element) {
    return element;
}

export function getProperty(target, property) {
    return target[property];
}

// The setters return the value, which DomHelper reads back as its result type.
export function setProperty(target, property, value) {
    target[property] = value;
    return value;
}

export function getAttribute(target, attribute) {
    return target.getAttribute(attribute);
}

export function setAttribute(target, attribute, value) {
    target.setAttribute(attribute, value);
    return value;
}

export function createElement(type) {
    return document.createElement(type);
}

// Resolves once the image has loaded, so its width and height are known.
export function createAndLoadImage(url) {
    return new Promise((resolve, reject) => {
        const img = new Image();
        img.onload = () => resolve(img);
        img.onerror = () => reject(new Error(`Image not loaded: ${url}`));
        img.src = url;
    });
}

export function registerResizeObserver(target, dotNetRef) {
    new ResizeObserver(() => dotNetRef.invokeMethodAsync('Rescale')).observe(target);
}

// Null when the text holds no SVG, or no well-formed one: the parser reports errors in the document.
export function addDimensionsToSVG(svg, width, height) {
    const root = new DOMParser().parseFromString(svg, 'image/svg+xml').documentElement;
    if (root.localName !== 'svg' || root.getElementsByTagName('parsererror').length > 0) {
        return null;
    }
    root.setAttribute('width', width);
    root.setAttribute('height', height);
    return new XMLSerializer().serializeToString(root);
}

// The region is drawn at the render size onto a canvas of that size.
export function extractBitmap(canvas, top, left, width, height, renderWidth, renderHeight) {
    const target = document.createElement('canvas');
    target.width = renderWidth;
    target.height = renderHeight;
    target.getContext('2d').drawImage(canvas, left, top, width, height, 0, 0, renderWidth, renderHeight);
    return target.toDataURL('image/png');
}

/*
 * Renders one HTML canvas element whose id, size and mouse, pointer and drag handlers all come
 * from inherited BECanvasComponent members, then emits a script tag that loads the package's
 * canvas JavaScript. The renderer stores the element in _canvasRef once it is rendered, so the
 * reference can be used only after the first render completes.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;

namespace Solrotix.Canvas.Base
{
    public class BECanvas : BECanvasComponent
    {

        #region Render Tree Builders

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Sequence numbers 0 to 25 stay fixed per source position, which lets Blazor's diffing
            // match frames between renders.
            builder.OpenElement(0, "canvas");
            builder.AddAttribute(1, "id", Id);
            builder.AddAttribute(2, "width", Width);
            builder.AddAttribute(3, "height", Height);
            builder.AddAttribute(4, "onclick", OnClick);
            builder.AddAttribute(5, "oncontextmenu", OnContextMenu);
            builder.AddAttribute(6, "ondblclick", OnDblClick);
            builder.AddAttribute(7, "onmousedown", OnMouseDown);
            builder.AddAttribute(8, "onmousemove", OnMouseMove);
            builder.AddAttribute(9, "onmouseout", OnMouseOut);
            builder.AddAttribute(10, "onmouseover", OnMouseOver);
            builder.AddAttribute(11, "onmouseup", OnMouseUp);
            builder.AddAttribute(12, "onmousewheel", OnMouseWheel);
            builder.AddAttribute(13, "onpointerdown", OnPointerDown);
            builder.AddAttribute(14, "onpointerup", OnPointerUp);
            builder.AddAttribute(15, "onpointermove", OnPointerMove);
            builder.AddAttribute(16, "ondrag", OnDrag);
            builder.AddAttribute(17, "ondragend", OnDragEnd);
            builder.AddAttribute(18, "ondragenter", OnDragEnter);
            builder.AddAttribute(19, "ondragexit", OnDragExit);
            builder.AddAttribute(20, "ondragleave", OnDragLeave);
            builder.AddAttribute(21, "ondragover", OnDragOver);
            builder.AddAttribute(22, "ondragstart", OnDragStart);
            builder.AddAttribute(23, "ondrop", OnDrop);
            // Reference capture must follow every attribute and come before CloseElement, because
            // Blazor rejects attributes added after it.
            builder.AddElementReferenceCapture(24, value => _canvasRef = value);
            builder.CloseElement();
            // This is added after CloseElement, so the script tag is a sibling of the canvas
            // rather than its child.
            builder.AddMarkupContent(25, "\r\n<script src=\"_content/Solrotix.Canvas.Base/blazor.extensions.canvas.js\"></script>");
        }

        #endregion
    }
}

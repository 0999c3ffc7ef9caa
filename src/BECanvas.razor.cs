using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;

namespace Solrotix.Canvas.Base
{
    public class BECanvas : BECanvasComponent
    {

        #region Render Tree Builders

        /// <summary>
        /// Sequence numbers are fixed literals so the diff can match frames across renders.
        /// Renumbering or reusing one makes Blazor rebuild or mispair attributes.
        /// </summary>
        protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
        {
            __builder.OpenElement(0, "canvas");
            __builder.AddAttribute(1, "id", Id);
            __builder.AddAttribute(2, "width", Width);
            __builder.AddAttribute(3, "height", Height);
            __builder.AddAttribute(4, "onclick", OnClick);
            __builder.AddAttribute(5, "oncontextmenu", OnContextMenu);
            __builder.AddAttribute(6, "ondblclick", OnDblClick);
            __builder.AddAttribute(7, "onmousedown", OnMouseDown);
            __builder.AddAttribute(8, "onmousemove", OnMouseMove);
            __builder.AddAttribute(9, "onmouseout", OnMouseOut);
            __builder.AddAttribute(10, "onmouseover", OnMouseOver);
            __builder.AddAttribute(11, "onmouseup", OnMouseUp);
            __builder.AddAttribute(12, "onmousewheel", OnMouseWheel);
            __builder.AddAttribute(13, "onpointerdown", OnPointerDown);
            __builder.AddAttribute(14, "onpointerup", OnPointerUp);
            __builder.AddAttribute(15, "onpointermove", OnPointerMove);
            __builder.AddAttribute(16, "ondrag", OnDrag);
            __builder.AddAttribute(17, "ondragend", OnDragEnd);
            __builder.AddAttribute(18, "ondragenter", OnDragEnter);
            __builder.AddAttribute(19, "ondragexit", OnDragExit);
            __builder.AddAttribute(20, "ondragleave", OnDragLeave);
            __builder.AddAttribute(21, "ondragover", OnDragOver);
            __builder.AddAttribute(22, "ondragstart", OnDragStart);
            __builder.AddAttribute(23, "ondrop", OnDrop);
            // The capture must follow every attribute and come before CloseElement. _canvasRef is
            // filled only once the element has rendered, so it holds no element before then.
            __builder.AddElementReferenceCapture(24, (__value) => { _canvasRef = __value; });
            __builder.CloseElement();
            // This is added after CloseElement, so the script tag is a sibling of the canvas
            // rather than its child.
            __builder.AddMarkupContent(25, "\r\n<script src=\"_content/Solrotix.Canvas.Base/blazor.extensions.canvas.js\"></script>");
        }

        #endregion
    }
}

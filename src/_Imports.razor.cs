/*
 * Declares an empty class whose protected Execute method has no body and does nothing.
 */
namespace Solrotix.Canvas.Base
{
    using global::System;
    using global::System.Collections.Generic;
    using global::System.Linq;
    using global::System.Threading.Tasks;

    public class _Imports
    {
        protected void Execute()
        {
        }
    }
}

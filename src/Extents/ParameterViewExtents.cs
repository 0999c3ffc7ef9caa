using Microsoft.AspNetCore.Components;

namespace Solrotix.Canvas.Base.Extents;

public static class ParameterViewExtents
{
    /// <summary>
    /// True when the incoming parameters hold the name with a value other than the current one; a
    /// parameter that is not passed has not changed.
    /// </summary>
    public static bool DidParameterChange<T>(this ParameterView parameters, string parameterName, T currentValue)
        => parameters.TryGetValue<T>(parameterName, out var value) && !EqualityComparer<T>.Default.Equals(value, currentValue);
}

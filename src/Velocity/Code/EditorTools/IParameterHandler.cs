using UnityEngine;

namespace Velocity.Code.EditorTools
{
    /// <summary>
    /// Reads and writes a component's animatable values by property path, such as "position.x".
    /// </summary>
    public interface IParameterHandler
    {
        bool CanHandle(Component component);
        bool IsPropertySupported(Component component, string propertyPath);
        float GetValue(Component component, string propertyPath);
        void SetValue(Component component, string propertyPath, float value);
        string[] GetSupportedProperties(Component component);
        string GetDisplayName(Component component, string propertyPath);
    }
}

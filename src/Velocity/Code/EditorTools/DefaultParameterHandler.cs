/*
 * Reads and writes single float values on any Unity component through reflection, naming each
 * value by a public instance field or property, optionally followed by a component letter such as
 * "position.x". IsPropertySupported gates GetValue and SetValue, so an unsupported path reads as 0
 * and writes nothing. Both read the whole member with GetMainValue. For a sub-property they read
 * one component from the struct, or rebuild the struct and write it back with SetMainValue.
 * GetSupportedProperties lists paths in that same form. Reflection errors are caught, not thrown.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

namespace Velocity.Code.EditorTools
{
    /// <summary>
    /// Holds no fields, so every call resolves the member again from the component's current
    /// runtime type and values.
    /// </summary>
    public class DefaultParameterHandler : IParameterHandler
    {
        /// <summary>
        /// Any non-null component is accepted unless its runtime type's simple name is exactly
        /// VisualEffect. The match is by name only, so a type of that name in any namespace is
        /// excluded.
        /// </summary>
        public bool CanHandle(Component component)
        {
            // Handle any component that's not specifically handled by others
            return component != null && !IsSpecializedComponent(component);
        }

        private bool IsSpecializedComponent(Component component)
        {
            // Check if it's a VFX Graph component by type name (without direct dependency)
            return component.GetType().Name == "VisualEffect";
        }

        public bool IsPropertySupported(Component component, string propertyPath)
        {
            if (component == null || string.IsNullOrEmpty(propertyPath))
                return false;

            try
            {
                // Split property path for sub-properties (e.g., "position.x")
                var pathParts = propertyPath.Split('.');
                // Only the first two segments are read, so "position.x.y" is checked the same way
                // as "position.x".
                string mainProperty = pathParts[0];

                // Use reflection to check if property exists and is animatable
                var componentType = component.GetType();
                // The lookup is case-sensitive and limited to public instance members, so private
                // serialized fields and static members are never found.
                var field = componentType.GetField(mainProperty,
                    System.Reflection.BindingFlags.Instance |
                    System.Reflection.BindingFlags.Public);

                var property = componentType.GetProperty(mainProperty,
                    System.Reflection.BindingFlags.Instance |
                    System.Reflection.BindingFlags.Public);

                // A field of the name wins over a property. Readability and writability are not
                // checked here, so a get-only property passes and SetMainValue later skips it.
                if (field != null)
                {
                    // Example: for a Vector3 field with the path "position.z", the check passes
                    // because "z" is one of its sub-properties; "position.r" fails.
                    return IsAnimatableType(field.FieldType, pathParts.Length > 1 ? pathParts[1] : null);
                }

                // Check properties
                if (property != null)
                {
                    return IsAnimatableType(property.PropertyType, pathParts.Length > 1 ? pathParts[1] : null);
                }
            }
            catch
            {
                // If reflection fails, silently fail and return false
            }

            return false;
        }

        public float GetValue(Component component, string propertyPath)
        {
            // Support is checked first so that a bad path returns 0 before any value is read.
            if (!IsPropertySupported(component, propertyPath))
                return 0f;

            try
            {
                var pathParts = propertyPath.Split('.');
                string mainProperty = pathParts[0];
                string subProperty = pathParts.Length > 1 ? pathParts[1] : null;

                // Get the main value
                object mainValue = GetMainValue(component, mainProperty);
                // Null comes back for a property without a getter, because IsPropertySupported
                // does not check CanRead.
                if (mainValue == null)
                    return 0f;

                // Handle sub-properties
                if (string.IsNullOrEmpty(subProperty))
                {
                    // Example: true gives 1, an int 3 gives 3f, and an enum gives its underlying
                    // number.
                    return ConvertToFloat(mainValue);
                }
                else
                {
                    // A letter the type does not have would yield 0, but IsPropertySupported has
                    // already rejected such paths.
                    return GetSubPropertyValue(mainValue, subProperty);
                }
            }
            catch
            {
                // Exceptions from getters, including those wrapped by reflection, also end here as
                // 0.
                return 0f;
            }
        }

        public void SetValue(Component component, string propertyPath, float value)
        {
            if (!IsPropertySupported(component, propertyPath))
                return;

            try
            {
                var pathParts = propertyPath.Split('.');
                string mainProperty = pathParts[0];
                string subProperty = pathParts.Length > 1 ? pathParts[1] : null;

                // Get current main value
                object mainValue = GetMainValue(component, mainProperty);
                // The current value is needed even for a whole-value write: its runtime type picks
                // the conversion, and for a sub-property it supplies the other components.
                if (mainValue == null)
                    return;

                // Set value
                if (string.IsNullOrEmpty(subProperty))
                {
                    // Set main value directly
                    SetMainValue(component, mainProperty, ConvertFromFloat(value, mainValue.GetType()));
                }
                else
                {
                    // Set sub-property and update main value
                    object updatedValue = SetSubPropertyValue(mainValue, subProperty, value);
                    // The unboxed struct is a copy, so it must be assigned back. Example: position
                    // (1,2,3) with path "position.y" and value 5 becomes (1,5,3) and is written as
                    // a whole.
                    SetMainValue(component, mainProperty, updatedValue);
                }
            }
            catch
            {
                // Silently fail if setting fails
            }
        }

        /// <summary>
        /// Inherited public members are included because DeclaredOnly is not set. Fields are listed
        /// before properties, each group in the order reflection returns them.
        /// </summary>
        public string[] GetSupportedProperties(Component component)
        {
            if (component == null)
                return new string[0];

            var properties = new List<string>();
            var componentType = component.GetType();

            try
            {
                // Get fields
                var fields = componentType.GetFields(
                    System.Reflection.BindingFlags.Instance |
                    System.Reflection.BindingFlags.Public);

                // Get properties
                var props = componentType.GetProperties(
                    System.Reflection.BindingFlags.Instance |
                    System.Reflection.BindingFlags.Public);

                foreach (var field in fields)
                {
                    AddPropertiesForType(properties, field.Name, field.FieldType);
                }

                foreach (var prop in props)
                {
                    // Only readability is required, so read-only properties are listed too.
                    if (prop.CanRead)
                    {
                        AddPropertiesForType(properties, prop.Name, prop.PropertyType);
                    }
                }
            }
            catch (Exception e)
            {
                // After a failure, the entries gathered so far are still returned.
                Debug.LogWarning($"Failed to get properties for {componentType.Name}: {e.Message}");
            }

            return properties.ToArray();
        }

        /// <summary>
        /// Example: a Light with path "color.r" gives "Light.color.r". The component must not be
        /// null because its type is read directly.
        /// </summary>
        public string GetDisplayName(Component component, string propertyPath)
        {
            return $"{component.GetType().Name}.{propertyPath}";
        }

        private void AddPropertiesForType(List<string> properties, string propertyName, Type propertyType)
        {
            // A vector-like member is added both as a whole and per component. A Color named tint
            // yields "tint", "tint.r", "tint.g", "tint.b" and "tint.a".
            if (IsAnimatableType(propertyType, null))
            {
                properties.Add(propertyName);
            }

            // Add sub-properties for vectors
            if (IsVectorType(propertyType))
            {
                var subProps = GetSubProperties(propertyType);
                foreach (var subProp in subProps)
                {
                    properties.Add($"{propertyName}.{subProp}");
                }
            }
        }

        /// <summary>
        /// The field is checked before the property, the same order IsPropertySupported uses, so
        /// both resolve a name to the same member.
        /// </summary>
        private object GetMainValue(Component component, string propertyName)
        {
            var componentType = component.GetType();

            var field = componentType.GetField(propertyName,
                System.Reflection.BindingFlags.Instance |
                System.Reflection.BindingFlags.Public);

            if (field != null)
                return field.GetValue(component);

            var property = componentType.GetProperty(propertyName,
                System.Reflection.BindingFlags.Instance |
                System.Reflection.BindingFlags.Public);

            if (property != null && property.CanRead)
                return property.GetValue(component);

            return null;
        }

        /// <summary>
        /// The value must already have the member's type, as produced by ConvertFromFloat or
        /// SetSubPropertyValue. A property without a setter is skipped, leaving the component
        /// unchanged.
        /// </summary>
        private void SetMainValue(Component component, string propertyName, object value)
        {
            var componentType = component.GetType();

            var field = componentType.GetField(propertyName,
                System.Reflection.BindingFlags.Instance |
                System.Reflection.BindingFlags.Public);

            if (field != null)
            {
                field.SetValue(component, value);
                return;
            }

            var property = componentType.GetProperty(propertyName,
                System.Reflection.BindingFlags.Instance |
                System.Reflection.BindingFlags.Public);

            if (property != null && property.CanWrite)
            {
                property.SetValue(component, value);
            }
        }

        /// <summary>
        /// A null subProperty accepts a vector-like type as a whole. Otherwise the letter must be
        /// one of that type's names from GetSubProperties.
        /// </summary>
        private bool IsAnimatableType(Type type, string subProperty)
        {
            if (type == typeof(float) || type == typeof(int) || type == typeof(bool) || type.IsEnum)
                return true;

            if (IsVectorType(type) && (string.IsNullOrEmpty(subProperty) ||
                GetSubProperties(type).Contains(subProperty)))
                return true;

            return false;
        }

        /// <summary>
        /// Quaternion and Color are grouped with the vectors because they are read and rebuilt
        /// component by component in the same way.
        /// </summary>
        private bool IsVectorType(Type type)
        {
            return type == typeof(Vector2) ||
                   type == typeof(Vector3) ||
                   type == typeof(Vector4) ||
                   type == typeof(Quaternion) ||
                   type == typeof(Color);
        }

        /// <summary>
        /// These names drive both listing and validation, so they must match the switch arms in
        /// GetSubPropertyValue and SetSubPropertyValue.
        /// </summary>
        private string[] GetSubProperties(Type type)
        {
            if (type == typeof(Vector2)) return new[] { "x", "y" };
            if (type == typeof(Vector3)) return new[] { "x", "y", "z" };
            if (type == typeof(Vector4)) return new[] { "x", "y", "z", "w" };
            if (type == typeof(Color)) return new[] { "r", "g", "b", "a" };
            if (type == typeof(Quaternion)) return new[] { "x", "y", "z", "w" };
            return new string[0];
        }

        private float GetSubPropertyValue(object mainValue, string subProp)
        {
            // The boxed value is matched by its runtime type and unboxed into a local copy.
            switch (mainValue)
            {
                case Vector2 v2:
                    return subProp switch
                    {
                        "x" => v2.x,
                        "y" => v2.y,
                        _ => 0f
                    };
                case Vector3 v3:
                    return subProp switch
                    {
                        "x" => v3.x,
                        "y" => v3.y,
                        "z" => v3.z,
                        _ => 0f
                    };
                case Vector4 v4:
                    return subProp switch
                    {
                        "x" => v4.x,
                        "y" => v4.y,
                        "z" => v4.z,
                        "w" => v4.w,
                        _ => 0f
                    };
                case Color col:
                    return subProp switch
                    {
                        "r" => col.r,
                        "g" => col.g,
                        "b" => col.b,
                        "a" => col.a,
                        _ => 0f
                    };
                case Quaternion quat:
                    return subProp switch
                    {
                        "x" => quat.x,
                        "y" => quat.y,
                        "z" => quat.z,
                        "w" => quat.w,
                        _ => 0f
                    };
                default:
                    return 0f;
            }
        }

        /// <summary>
        /// Returns a new struct with one component replaced, or the input unchanged for an unknown
        /// letter. A Quaternion is not normalized afterwards.
        /// </summary>
        private object SetSubPropertyValue(object mainValue, string subProp, float value)
        {
            switch (mainValue)
            {
                case Vector2 v2:
                    return subProp switch
                    {
                        "x" => new Vector2(value, v2.y),
                        "y" => new Vector2(v2.x, value),
                        _ => v2
                    };
                case Vector3 v3:
                    return subProp switch
                    {
                        "x" => new Vector3(value, v3.y, v3.z),
                        "y" => new Vector3(v3.x, value, v3.z),
                        "z" => new Vector3(v3.x, v3.y, value),
                        _ => v3
                    };
                case Vector4 v4:
                    return subProp switch
                    {
                        "x" => new Vector4(value, v4.y, v4.z, v4.w),
                        "y" => new Vector4(v4.x, value, v4.z, v4.w),
                        "z" => new Vector4(v4.x, v4.y, value, v4.w),
                        "w" => new Vector4(v4.x, v4.y, v4.z, value),
                        _ => v4
                    };
                case Color col:
                    return subProp switch
                    {
                        "r" => new Color(value, col.g, col.b, col.a),
                        "g" => new Color(col.r, value, col.b, col.a),
                        "b" => new Color(col.r, col.g, value, col.a),
                        "a" => new Color(col.r, col.g, col.b, value),
                        _ => col
                    };
                case Quaternion quat:
                    return subProp switch
                    {
                        "x" => new Quaternion(value, quat.y, quat.z, quat.w),
                        "y" => new Quaternion(quat.x, value, quat.z, quat.w),
                        "z" => new Quaternion(quat.x, quat.y, value, quat.w),
                        "w" => new Quaternion(quat.x, quat.y, quat.z, value),
                        _ => quat
                    };
                default:
                    return mainValue;
            }
        }

        /// <summary>
        /// Enums go through Convert.ToSingle, which uses the underlying numeric value.
        /// </summary>
        private float ConvertToFloat(object value)
        {
            return value switch
            {
                float f => f,
                int i => i,
                double d => (float)d,
                bool b => b ? 1f : 0f,
                Enum e => Convert.ToSingle(e),
                _ => 0f
            };
        }

        /// <summary>
        /// Example: 2.5 becomes 2 for an int, because Mathf.RoundToInt rounds halves to even. 0.5
        /// becomes false for a bool, because the test is strictly greater than 0.5.
        /// </summary>
        private object ConvertFromFloat(float value, Type targetType)
        {
            if (targetType == typeof(float)) return value;
            if (targetType == typeof(int)) return Mathf.RoundToInt(value);
            if (targetType == typeof(double)) return (double)value;
            if (targetType == typeof(bool)) return value > 0.5f;
            // An enum takes the member whose number the value rounds to.
            if (targetType.IsEnum) return Enum.ToObject(targetType, Mathf.RoundToInt(value));
            return value;
        }
    }
}

using System;
using UnityEngine;

namespace OBTAVEL {
    /// <summary> Used on field with string type - displayed as product id </summary>
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = false, Inherited = false)]
    public class PurchaseProductAttribute : PropertyAttribute
    {}

    /// <summary> Used on field with string type - displayed as scene name </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class SceneNameAttribute : PropertyAttribute
    {}
}

using UnityEngine;

// Shows an int field as a choice of the project's sorting layers in the inspector.
public class SortingLayerAttribute : PropertyAttribute
{
}

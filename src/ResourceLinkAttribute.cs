using UnityEngine;

// Shows an AssetLink field as an asset picker limited to the Resources folders.
public class ResourceLinkAttribute : PropertyAttribute
{
}

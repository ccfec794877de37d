/*
 * Shows a price as a text label, or shows a Spine loading animation when no price string is given,
 * and sizes that animation to fit a layout cell. SetPrice turns on one of the two objects and
 * turns off the other. RepositionForCell passes the cell to the label, then scales the animation
 * so its reference size fits inside the cell rect.
 */
using UnityEngine;
using Spine.Unity;

public class GUILabelPrice : MonoBehaviour, ILayoutCellHandler
{
    /// <summary>
    /// The reference size is 100 units on normal displays and 200 when tk2d reports retina, so the
    /// computed scale stays the same on both.
    /// </summary>
    private int DimensionLoading { get { return REF_DIMENSION_LOADING * (tk2dSystem.IsRetina ? 2 : 1); } }

    private const int REF_DIMENSION_LOADING = 100;

    [SerializeField]
    protected tk2dTextMesh priceLabel;
    [SerializeField]
    protected SkeletonAnimation priceAnimation;

    public virtual void SetPrice(string newPrice, string prefix = null, string postfix = null)
    {
        // A null or empty price hides the label and shows the animation instead, so an unknown
        // price reads as still loading.
        if (!string.IsNullOrEmpty(newPrice))
        {
            priceLabel.gameObject.SetActive(true);
            priceAnimation.gameObject.SetActive(false);

            var priceSb = new System.Text.StringBuilder();
            if (!string.IsNullOrEmpty(prefix))
            {
                priceSb.Append(prefix);
            }

            priceSb.Append(newPrice);
            if (!string.IsNullOrEmpty(postfix))
            {
                priceSb.Append(postfix);
            }

            priceLabel.text = priceSb.ToString();
        }
        else
        {
            priceLabel.gameObject.SetActive(false);
            priceAnimation.gameObject.SetActive(true);
        }

    }

    public virtual void RepositionForCell(LayoutCellInfo info)
    {
        priceLabel.RepositionForCell(info);
        RepositionAnimation(info);
    }

    protected void RepositionAnimation(LayoutCellInfo info)
    {
        if (priceAnimation != null)
        {
            var scale = priceAnimation.transform.localScale;
            // The scale is uniform and set by the smaller side. For example, a 300x150 cell on a
            // non-retina display gives min(3, 1.5) = 1.5, so the animation fits the cell's height.
            float size = Mathf.Min(info.cellRect.width / DimensionLoading, info.cellRect.height / DimensionLoading);
            var newScale = new Vector3(size, size, scale.z);
            priceAnimation.transform.localScale = newScale;
			// The animation is centred in the cell, and its z position and z scale are kept as
			// they were.
			priceAnimation.transform.localPosition = new Vector3(0, 0, priceAnimation.transform.localPosition.z);
        }
    }
}

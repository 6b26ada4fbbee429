/*
 * On click, centers the enclosing enabled UICarousel on this object's element unless this object
 * is already nearest its center.
 */
using UnityEngine;

public class UICenterCarouselOnClick : MonoBehaviour 
{
    private void OnClick()
    {
        UICarousel carousel = NGUITools.FindInParents<UICarousel>(gameObject);

        if (carousel && carousel.enabled)
        {
            if (!carousel.IsFocussedOn(gameObject))
            {
                carousel.CenterOn(carousel.ElementWithTransform(transform));
            }
        }
    }
}

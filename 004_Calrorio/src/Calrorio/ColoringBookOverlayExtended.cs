/*
 * Adds a color-list popup and a current-color swatch to the coloring book overlay. The select
 * button opens the list. Choosing a color closes the list, tints the swatch and leaves erase mode.
 * Toggling the mode shows the selection outline only outside Erase.
 */
using UnityEngine;

namespace Calrorio
{
public class ColoringBookOverlayExtended : ColoringBookOverlay {

    public UnityEngine.UI.Button mButtonSelectColor;
    public GameObject mSelectColorOutline;
	public UnityEngine.UI.Image mImageCurrentColor;

    public GameObject mColorListPanel;

	protected virtual void Start()
	{
		if (mButtonSelectColor != null)
			mButtonSelectColor.onClick.AddListener(ShowColorList);
	}

    void ShowColorList()
    {
		if(mColorListPanel != null)
			mColorListPanel.SetActive(true);
    }

    protected override void OnColoringBookColorSelected(ColorSelector aItem)
    {
        base.OnColoringBookColorSelected(aItem);

		if(mColorListPanel != null)
			mColorListPanel.SetActive(false);

		if(mImageCurrentColor != null)
		{
			mImageCurrentColor.color = aItem.Color;
		}

		// Picking a color switches the erase toggle off so painting resumes with the new color.
		if(mToggleErase != null && mToggleErase.isOn)
			mToggleErase.isOn = false;
    }

	public override void OnToggleMode()
	{
		base.OnToggleMode();

		if(mSelectColorOutline != null)
			mSelectColorOutline.SetActive(mGame.PaintMode != ColoringBook.Mode.Erase);
	}
}
}

/*
 * Builds the coloring-book control panel for a ColoringBook game and passes its palette, brush,
 * mode, reset and screenshot controls on to that game. Load rebuilds the palette from the
 * configured default colors and the game's own colors, then selects the first color and brush 0.
 * OnPlay, OnPause and OnStop switch all controls on or off together. Until Load has stored a game,
 * the handlers return without acting. Brush textures are looked up by index in Config.Instance.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Calrorio
{

	public class ColoringBookOverlay : MonoBehaviour
	{
		/// <summary>
		/// Holds the selectors created by Load; each Load destroys and rebuilds them.
		/// </summary>
		public List<ColorSelector> mColorItems = new List<ColorSelector>();
		protected ColoringBook mGame = null;
		public RectTransform mColorRoot = 		null;
		public GameObject mColorPrefab = 		null;
		public Toggle mToggleFill = 			null;
		public Toggle mToggleErase = 			null;
		public Toggle mToggleBrush1 = 			null;
		public Toggle mToggleBrush2 = 			null;
		public Toggle mToggleBrush3 = 			null;
		public Button mButtonReset =			null;
		public Button mButtonScreenshot = 		null;

		public void SetActive( bool aActive )
		{
			gameObject.SetActive( aActive );
		}

		public virtual void Load( ColoringBook aGame )
		{
			// A null game leaves the overlay unchanged and keeps any previous game.
			if ( aGame == null ) { return; }

			//initialize
			SetActive( true );
			mGame = aGame;

			//clear the existing colors
			if ( mColorItems.Count > 0 )
			{
				foreach ( ColorSelector selector in mColorItems ) { Destroy( selector.gameObject ); }
				mColorItems.Clear();
			}

			//combine colors and create selectors
			List<Color> colors = new List<Color>();;
			// Default colors come first and the game's colors follow. For example, 8 defaults and
			// 2 game colors give 10 selectors, with the game's two colors last.
			if ( mGame.mData.usedefaultcolors == true && Config.Instance != null )
			{
				colors.AddRange( Config.Instance.mColoringBookColors );
			}

			if ( mGame.mColors.Count > 0 )
			{
				colors.AddRange( mGame.mColors );
			}

			foreach ( Color color in colors )
			{
				GameObject obj = Instantiate( mColorPrefab, mColorRoot, false );
				obj.SetActive( true );

				ColorSelector selector = obj.GetComponent<ColorSelector>();
				// Selectors start disabled and stay so until OnPlay enables the controls.
				selector.Interactable = false; //initially disable

				if ( selector != null ) { selector.Color = color; }

				mColorItems.Add( selector );

				// Each selector reports its pick here, and the chosen color is passed to the game.
				selector.EventColorSelected += OnColoringBookColorSelected;
			}

			//initial brush
			if ( mColorItems.Count > 0 ) { mColorItems[0].OnToggleClicked( true ); }
			SetBrush( 0 ); //default brush
		}

		public virtual void OnPlay()
		{
			EnableControls( true );
		}

		public virtual void OnPause()
		{
			EnableControls( false );
		}

		public virtual void OnStop()
		{
			//toggle controls
			EnableControls( false );
		}

		protected virtual void EnableControls( bool aValue )
		{
			foreach ( ColorSelector selector in mColorItems ) { selector.Interactable = aValue; }
			mToggleFill.interactable = 		aValue;
			mToggleErase.interactable = 	aValue;
			mToggleBrush1.interactable = 	aValue;
			mToggleBrush2.interactable = 	aValue;
			mToggleBrush3.interactable = 	aValue;
			mButtonReset.interactable = 	aValue;
			mButtonScreenshot.interactable = aValue;
		}

		protected virtual void OnColoringBookColorSelected( ColorSelector aItem )
		{
			//validate
			if ( mGame == null ) { return; }

			//set color
			mGame.SetColor( aItem.Color );
		}

		protected virtual void SetBrush( int aValue )
		{
			// Values 0, 1 and 2 turn on exactly one brush toggle; any other value turns all three
			// off.
			mToggleBrush1.isOn = ( aValue == 0 );
			mToggleBrush2.isOn = ( aValue == 1 );
			mToggleBrush3.isOn = ( aValue == 2 );
			OnToggleBrush( aValue );
		}

		public virtual void OnToggleBrush( int aValue )
		{
			//validate
			if ( mGame == null || Config.Instance == null ) { return; }
			// The index must fall inside the configured brush list; with 3 brushes, a value of 3
			// is ignored.
			if ( aValue < 0 || aValue >= Config.Instance.mColoringBookBrushes.Count ) { return; }

			//brushes
			mToggleFill.isOn = false;
			Texture2D brush = Config.Instance.mColoringBookBrushes[aValue];
			mGame.SetBrush( brush );
		}

		public virtual void OnToggleMode()
		{
			//validate
			if ( mGame == null ) { return; }

			//toggle mode
			if ( mToggleFill.isOn == true ) { mGame.PaintMode = ColoringBook.Mode.Fill; }
			else if ( mToggleErase.isOn == true ) { mGame.PaintMode = ColoringBook.Mode.Erase; }
			else { mGame.PaintMode = ColoringBook.Mode.Paint; }
		}

		public virtual void OnResetClicked()
		{
			//validate
			if ( mGame == null ) { return; }

			//reset
			mGame.ResetTextures();
		}

		public virtual void OnTakeScreenshotClicked()
		{
			//validate
			if ( mGame == null ) { return; }

			//permission
			NativeGallery.Permission permission = NativeGallery.CheckPermission( NativeGallery.PermissionType.Write );
			// When permission is denied, the settings page opens and no screenshot is taken on
			// this click. When it should be asked, the user is asked once, and the screenshot is
			// taken only if the answer is Granted.
			if ( permission == NativeGallery.Permission.Denied ) { NativeGallery.OpenSettings(); return; }
			if ( permission == NativeGallery.Permission.ShouldAsk ) { permission = NativeGallery.RequestPermission( NativeGallery.PermissionType.Write ); }

			//screenshot
			if ( permission == NativeGallery.Permission.Granted ) { mGame.TakeScreenshot(); }
		}
	}
}

/*
 * Mobile tab bar that highlights the active tab icon and opens or closes the side menu together
 * with the hamburger button. It listens to the TabHandler's tab events and starts with the menu
 * closed and the first tab shown.
 */
using DanielLochner.Assets.SimpleScrollSnap;
using UnityEngine;
using UnityEngine.UI;


namespace Calrorio.App.UI
{
    public class TabMobile : MonoBehaviour
    {
        public TabHandler tabHandler;
        public GameObject[] tabIcons;

        public TabMobilePanel menuPanel;
        public TabMobileHamburger hamburger;

        void Start()
        {
            // Without a TabHandler the menu is not closed and no tab is selected.
            if (tabHandler == null)
                return;

            tabHandler.mOnShowTab.AddListener(SelectTab);

            CloseMenu();
            SelectTab(0);
        }

        void SelectTab(int index)
        {
            if (tabIcons == null)
                return;
            
            for (var i = 0; i < tabIcons.Length; i++)
            {
                tabIcons[i].SetActive(i == index);
            }
        }

        public void OpenMenu()
        {
            if (menuPanel != null)
                menuPanel.Open();

            if (hamburger != null)
                hamburger.Open();
        }

        public void CloseMenu()
        {
            if (menuPanel != null)
                menuPanel.Close();

            if (hamburger != null)
                hamburger.Close();
        }

        public void SwapMenu()
        {
            if (menuPanel == null)
                return;

            // The panel's state decides the toggle; the hamburger just follows.
            if (menuPanel.opened)
                CloseMenu();
            else
                OpenMenu();
        }
    }
}

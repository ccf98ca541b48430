/*
 * Closes a modal by calling Hide on the given animated screen.
 */
using UnityEngine;

public static class ModalHandler
{
    public static void CloseModal(Calrorio.App.UI.AnimatedScreen animatedScreen)
    {
        animatedScreen.Hide();
    }
}

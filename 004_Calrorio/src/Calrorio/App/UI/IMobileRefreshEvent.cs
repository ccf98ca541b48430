namespace Calrorio.App.UI
{
    /// <summary>
    /// Called by MobileLayoutMain on the components of a screen when it refreshes the layout.
    /// </summary>
    public interface IMobileRefreshEvent
    {
        void OnMobileRefresh();
    }

    /// <summary>
    /// The top padding KeyboardPositioner keeps above the selected field.
    /// </summary>
    public interface IKeyboardPositionerPadding
    {
        float PaddingTopGenerated { get; }
    }
}

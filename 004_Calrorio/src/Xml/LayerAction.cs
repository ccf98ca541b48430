using System.Xml.Serialization;

namespace Xml
{
    /// <summary>
    /// What a layer does when one of its events fires: eventtype is a LayerEventType, actiontype a
    /// LayerActionType, target the guid of the layer, effect or page acted on, value the extra
    /// argument (animation guid, index, time).
    /// </summary>
    [System.Serializable]
    [XmlRoot("action")]
    public class LayerAction
    {
        public string guid = "";
        public int eventtype = 0;
        public string eventcondition = "";
        public int actiontype = 0;
        public string target = "";
        public string value = "";

        public LayerAction()
        {
            guid = System.Guid.NewGuid().ToString();
        }

        public void Copy(LayerAction aAction)
        {
            guid = aAction.guid;
            eventtype = aAction.eventtype;
            eventcondition = aAction.eventcondition;
            actiontype = aAction.actiontype;
            target = aAction.target;
            value = aAction.value;
        }
    }

    /// <summary>
    /// Saved as the int in LayerAction.eventtype, so members keep their order.
    /// </summary>
    public enum LayerEventType
    {
        OnClick,
        OnHoldStart,
        OnHoldEnd,
        OnDragStart,
        OnDragEnd,
        OnDragSuccess,
        OnDragFailed,
        OnActivate,
        OnDeactivate,
        OnAnimationStart,
        OnAnimationEnd,
        OnCardFlip,
        OnCardFlippedToFront,
        OnCardFlippedToBack
    }

    /// <summary>
    /// Saved as the int in LayerAction.actiontype, so members keep their order.
    /// </summary>
    public enum LayerActionType
    {
        Activate,
        Deactivate,
        PlayAnimation,
        LoopAnimation,
        StopAnimation,
        PlayAudio,
        StopAudio,
        MoveToBack,
        MoveToFront,
        MoveToIndex,
        FlipCard,
        JumpToPage,
        PlayVideo,
        StopVideo,
        SetVideoTime,
        ShowGameInfo,
        ToggleGameHelp
    }
}

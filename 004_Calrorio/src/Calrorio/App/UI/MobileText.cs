/*
 * Keeps tablet and mobile snapshots of a UI Text's font, style, size, line spacing, alignment,
 * overflow modes, best-fit settings, colour and material, and writes one back when a view is
 * applied. The text content is not part of the snapshot, so switching views never changes what the
 * label says. Each override returns early when the object has no Text component.
 */
namespace Calrorio.App.UI
{
    using UnityEngine;
    using UnityEngine.UI;
    [AddComponentMenu("Mobile Layout/Mobile Text")]
    public class MobileText : MobileOverride
    {
        /// <summary>
        /// Serializable per-view copy of the Text settings.
        /// </summary>
        [System.Serializable]
        public class TextWrapper
        {
            /// <summary>
            /// Font and material are object references, so a snapshot points at the same assets
            /// instead of holding copies of them.
            /// </summary>
            public Font font;
            public FontStyle fontStyle;
            public int fontSize;
            public float lineSpacing;
            public bool supportRichText;
            public TextAnchor alignment;
            public bool alignByGeometry;
            public HorizontalWrapMode horizontalOverflow;
            public VerticalWrapMode verticalOverflow;
            /// <summary>
            /// The minimum and maximum sizes affect rendering only while resizeTextForBestFit is
            /// true, but all three are kept per view, and fontSize applies otherwise.
            /// </summary>
            public bool resizeTextForBestFit;
            public int resizeTextMinSize;
            public int resizeTextMaxSize;

            public Color color;
            public Material material;
        }

        public TextWrapper tabletText;
        public TextWrapper mobileText;

        /// <summary>
        /// Writes the stored mobile settings onto the Text, replacing all fourteen values.
        /// </summary>
        public override void ApplyMobileViewDerived()
        {
            var text = transform.GetComponent<Text>();
            if (text == null)
            {
                return;
            }
            CopyText(mobileText, text);
        }

        /// <summary>
        /// Same as the mobile apply, but with the tablet snapshot.
        /// </summary>
        public override void ApplyTabletViewDerived()
        {
            var text = transform.GetComponent<Text>();
            if (text == null)
            {
                return;
            }
            CopyText(tabletText, text);
        }

        /// <summary>
        /// Replaces the mobile snapshot with a fresh wrapper built from the current Text.
        /// </summary>
        public override void CopyToMobileViewDerived()
        {
            var text = transform.GetComponent<Text>();
            if (text == null)
            {
                return;
            }
            mobileText = CloneText(text);
        }

        /// <summary>
        /// Same as the mobile capture, but stored in tabletText.
        /// </summary>
        public override void CopyToTabletViewDerived()
        {
            var text = transform.GetComponent<Text>();
            if (text == null)
            {
                return;
            }
            tabletText = CloneText(text);
        }

        /// <summary>
        /// Captures the Text into the wrapper. The overload below copies the same fourteen fields
        /// back in the same order.
        /// </summary>
        void CopyText(Text source, TextWrapper destination)
        {
            destination.font = source.font;
            destination.fontStyle = source.fontStyle;
            destination.fontSize = source.fontSize;
            destination.lineSpacing = source.lineSpacing;
            destination.supportRichText = source.supportRichText;
            destination.alignment = source.alignment;
            destination.alignByGeometry = source.alignByGeometry;
            destination.horizontalOverflow = source.horizontalOverflow;
            destination.verticalOverflow = source.verticalOverflow;
            destination.resizeTextForBestFit = source.resizeTextForBestFit;
            destination.resizeTextMinSize = source.resizeTextMinSize;
            destination.resizeTextMaxSize = source.resizeTextMaxSize;
            destination.color = source.color;
            destination.material = source.material;
        }

        /// <summary>
        /// Font is assigned before fontSize and the best-fit range. Each field is applied exactly
        /// as stored, with no range check.
        /// </summary>
        void CopyText(TextWrapper source, Text destination)
        {
            destination.font = source.font;
            destination.fontStyle = source.fontStyle;
            destination.fontSize = source.fontSize;
            destination.lineSpacing = source.lineSpacing;
            destination.supportRichText = source.supportRichText;
            destination.alignment = source.alignment;
            destination.alignByGeometry = source.alignByGeometry;
            destination.horizontalOverflow = source.horizontalOverflow;
            destination.verticalOverflow = source.verticalOverflow;
            destination.resizeTextForBestFit = source.resizeTextForBestFit;
            destination.resizeTextMinSize = source.resizeTextMinSize;
            destination.resizeTextMaxSize = source.resizeTextMaxSize;
            destination.color = source.color;
            destination.material = source.material;
        }

        /// <summary>
        /// Builds a new wrapper and fills it through the first CopyText overload.
        /// </summary>
        TextWrapper CloneText(Text source)
        {
            TextWrapper r = new TextWrapper();
            CopyText(source, r);
            return r;
        }
    }
}

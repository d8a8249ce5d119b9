/*
 * A button that swaps its ImageList image as its state changes. Mouse enter, leave, down and up,
 * enabled changes, and setting any of the three index properties all call UpdateImage, which picks
 * one index from the current state. Disabled wins over pressed, and pressed wins over hover.
 * Leaving also clears the pressed flag, so the pressed image does not stay after the pointer moves
 * off with the button held.
 */
namespace ZALLETIA.Products.Platform.Forms
{
    using System;
    using System.Windows.Forms;

    /// <summary>
    /// A Button that shows an image of its ImageList for each state: index 0 normally, and the
    /// given indexes when disabled, pressed or under the mouse. An index of -1 keeps the normal image.
    /// </summary>
    public class ImageButton : Button
    {
        private const int ImageIndexNormal = 0;
        private int m_ImageIndexDisabled = -1;
        private int m_ImageIndexMouseDown = -1;
        private int m_ImageIndexMouseOver = -1;
        private bool m_IsMouseOver;
        private bool m_IsMouseDown;

        public int ImageIndexDisabled
        {
            get { return m_ImageIndexDisabled; }
            set { m_ImageIndexDisabled = value; UpdateImage(); }
        }

        public int ImageIndexMouseDown
        {
            get { return m_ImageIndexMouseDown; }
            set { m_ImageIndexMouseDown = value; UpdateImage(); }
        }

        public int ImageIndexMouseOver
        {
            get { return m_ImageIndexMouseOver; }
            set { m_ImageIndexMouseOver = value; UpdateImage(); }
        }

        protected override void OnMouseEnter(EventArgs e)
        {
            // State is updated before the base call, so handlers of the base event run with the
            // new image already set.
            m_IsMouseOver = true;
            UpdateImage();
            base.OnMouseEnter(e);
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            m_IsMouseOver = false;
            m_IsMouseDown = false;
            UpdateImage();
            base.OnMouseLeave(e);
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            m_IsMouseDown = true;
            UpdateImage();
            base.OnMouseDown(e);
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            m_IsMouseDown = false;
            UpdateImage();
            base.OnMouseUp(e);
        }

        protected override void OnEnabledChanged(EventArgs e)
        {
            UpdateImage();
            base.OnEnabledChanged(e);
        }

        private void UpdateImage()
        {
            // Example: enabled and pressed with m_ImageIndexMouseDown at -1 gives index -1, which
            // is reset below to 0, the normal image.
            int index = ImageIndexNormal;
            if (!Enabled)
            {
                index = m_ImageIndexDisabled;
            }
            else if (m_IsMouseDown)
            {
                index = m_ImageIndexMouseDown;
            }
            else if (m_IsMouseOver)
            {
                index = m_ImageIndexMouseOver;
            }

            if (index < 0)
            {
                index = ImageIndexNormal;
            }
            // With no ImageList, or an index past its end, ImageIndex keeps its previous value.
            // For example, with 2 images a hover index of 3 leaves the current image showing.
            if (ImageList != null && index < ImageList.Images.Count)
            {
                ImageIndex = index;
            }
        }
    }
}

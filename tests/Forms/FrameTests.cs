/*
 * Checks that a Frame moves the controls it is given onto its own parent, passes its Visible value
 * on to them, and lets go of a removed child. Each fact gets a new Panel as the frame's parent.
 */
using System.Drawing;
using System.Windows.Forms;
using FacebookDiscovery.Forms;
using Xunit;
using Frame = FacebookDiscovery.Forms.Frame;

namespace FacebookDiscovery.Tests.Forms
{
    /// <summary>
    /// A Frame's children go on the frame's parent and are shown and hidden with the frame.
    /// </summary>
    [Collection("Forms")]
    public class FrameTests
    {
        private readonly Panel _parent = new Panel();
        private readonly Frame _frame = new Frame();
        private readonly TextBlock _text = new TextBlock();
        private readonly Label _label = new Label();

        public FrameTests()
        {
            _frame.Parent = _parent;
        }

        [Fact]
        public void ChildrenMoveToTheParentAndFollowVisibility()
        {
            _frame.AddChildren(_text, _label);
            Assert.Same(_parent, _text.Parent);
            Assert.Same(_parent, _label.Parent);

            _frame.Visible = false;
            Assert.False(_text.Visible);
            Assert.False(_label.Visible);

            _frame.Visible = true;
            Assert.True(_text.Visible);
            Assert.True(_label.Visible);
        }

        [Fact]
        public void ChildAddedToAHiddenFrameStartsHidden()
        {
            // Hiding the frame first shows that a child takes the frame's current visibility when
            // it is added.
            _frame.Visible = false;
            _frame.AddChildren(_text);

            Assert.False(_text.Visible);
        }

        [Fact]
        public void RemovedChildIsDetachedAndNoLongerFollows()
        {
            _frame.AddChildren(_text);
            // RemoveChild detaches the child, so hiding the frame afterwards no longer reaches it.
            _frame.RemoveChild(_text);
            _frame.Visible = false;

            Assert.Null(_text.Parent);
            Assert.True(_text.Visible);
        }

        [Fact]
        public void AnythingButControlsIsRefused()
        {
            // A string among the arguments throws InvalidCastException, yet _text, given before
            // it, has already been moved to the parent.
            Assert.Throws<System.InvalidCastException>(() => _frame.AddChildren(_text, "text"));
            Assert.Same(_parent, _text.Parent);
        }
    }
}

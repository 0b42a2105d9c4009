// Stand-in for the DevExpress WinForms controls that part 004 uses (DevExpress is commercial and
// not served): small controls built on WinForms ones, with only the members the part's files use.
// Not DevExpress code and not part of the product.
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace DevExpress.XtraEditors
{
    public class XtraForm : Form
    {
    }

    public class LabelControl : Label
    {
        public LabelControl()
        {
            AutoSize = true;
        }
    }

    /// <summary>A bar over the range Properties.Minimum..Properties.Maximum at Position.</summary>
    public class ProgressBarControl : ProgressBar
    {
        public ProgressBarControl()
        {
            Properties = new Repository.RepositoryItemProgressBar(this);
        }

        public Repository.RepositoryItemProgressBar Properties { get; private set; }

        public int Position
        {
            get { return Value; }
            set { Value = value; }
        }
    }

    /// <summary>A running marquee with its title (Text) shown over it while Properties.ShowTitle is set.</summary>
    public class MarqueeProgressBarControl : Panel
    {
        private readonly ProgressBar bar = new ProgressBar { Style = ProgressBarStyle.Marquee, Dock = DockStyle.Fill };
        internal readonly Label title = new Label { Dock = DockStyle.Top, TextAlign = ContentAlignment.MiddleCenter, Visible = false };

        public MarqueeProgressBarControl()
        {
            Properties = new Repository.RepositoryItemMarqueeProgressBar(this);
            Controls.Add(bar);
            Controls.Add(title);
        }

        public Repository.RepositoryItemMarqueeProgressBar Properties { get; private set; }

        public object EditValue { get; set; }

        public override string Text
        {
            get { return title.Text; }
            set { title.Text = value; }
        }
    }
}

namespace DevExpress.XtraEditors.Repository
{
    public class RepositoryItemProgressBar : ISupportInitialize
    {
        private readonly ProgressBar owner;

        internal RepositoryItemProgressBar(ProgressBar owner)
        {
            this.owner = owner;
        }

        public int Minimum
        {
            get { return owner.Minimum; }
            set { owner.Minimum = value; }
        }

        public int Maximum
        {
            get { return owner.Maximum; }
            set { owner.Maximum = value; }
        }

        public void BeginInit() { }
        public void EndInit() { }
    }

    public class RepositoryItemMarqueeProgressBar : ISupportInitialize
    {
        private readonly MarqueeProgressBarControl owner;

        internal RepositoryItemMarqueeProgressBar(MarqueeProgressBarControl owner)
        {
            this.owner = owner;
        }

        public bool ShowTitle
        {
            get { return owner.title.Visible; }
            set { owner.title.Visible = value; }
        }

        public void BeginInit() { }
        public void EndInit() { }
    }
}

namespace DevExpress.LookAndFeel
{
    public enum LookAndFeelStyle { Flat, UltraFlat, Style3D, Office2003, Skin }

    public class UserLookAndFeel
    {
        /// <summary>
        /// Style and UseDefaultLookAndFeel are only stored and change no drawing here, unlike
        /// DevExpress, where they choose how the control is painted.
        /// </summary>
        public LookAndFeelStyle Style { get; set; }
        public bool UseDefaultLookAndFeel { get; set; } = true;
    }
}

namespace DevExpress.XtraRichEdit
{
    public enum RichEditViewType { Simple, Draft, PrintLayout }

    /// <summary>A text box for Text; Appearance.Text.Font and Views.SimpleView.BackColor apply to it.</summary>
    public class RichEditControl : TextBox
    {
        public RichEditControl()
        {
            Multiline = true;
            ScrollBars = ScrollBars.Vertical;
            Appearance = new RichEditAppearance(this);
            Views = new RichEditViews(this);
        }

        /// <summary>
        /// ActiveViewType and ShowCaretInReadOnly are only stored; in DevExpress the first switches
        /// the view and the second shows or hides the caret in read-only mode.
        /// </summary>
        public RichEditViewType ActiveViewType { get; set; }
        public RichEditAppearance Appearance { get; private set; }
        public LookAndFeel.UserLookAndFeel LookAndFeel { get; } = new LookAndFeel.UserLookAndFeel();
        public RichEditViews Views { get; private set; }

        public bool ShowCaretInReadOnly { get; set; } = true;
    }

    public class RichEditAppearance
    {
        internal RichEditAppearance(Control owner)
        {
            Text = new AppearanceText(owner);
        }

        public AppearanceText Text { get; private set; }
    }

    public class AppearanceText
    {
        private readonly Control owner;

        internal AppearanceText(Control owner)
        {
            this.owner = owner;
        }

        public Font Font
        {
            get { return owner.Font; }
            set { owner.Font = value; }
        }

        public AppearanceOptions Options { get; } = new AppearanceOptions();
    }

    public class AppearanceOptions
    {
        /// <summary>
        /// UseFont is only stored: the Font above applies to the text box whether it is set or not,
        /// while DevExpress uses an appearance font only when UseFont is true.
        /// </summary>
        public bool UseFont { get; set; }
    }

    public class RichEditViews
    {
        internal RichEditViews(Control owner)
        {
            SimpleView = new SimpleView(owner);
        }

        public SimpleView SimpleView { get; private set; }
    }

    public class SimpleView
    {
        private readonly Control owner;

        internal SimpleView(Control owner)
        {
            this.owner = owner;
        }

        public Color BackColor
        {
            get { return owner.BackColor; }
            set { owner.BackColor = value; }
        }
    }
}

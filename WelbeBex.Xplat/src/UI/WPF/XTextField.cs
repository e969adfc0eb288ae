/*
 * WPF text input made of a Border holding a Canvas, which contains three stacked boxes: a disabled
 * placeholder TextBox at the bottom, with a TextBox and a PasswordBox above it. IsMasked controls
 * which of the two editable boxes is visible. The editable boxes mirror each other: each change
 * handler copies its content to the other box while the other box's handler is detached, raises
 * TextChanged once, and shows the placeholder only when the field is empty. OnRenderSizeChanged
 * fits all three boxes to the Border's inner area. Font and alignment setters apply to all three
 * boxes so the placeholder stays aligned with typed text.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace WelbeBex.Xplat.UI.WPF
{
	/// <summary>
	/// Use this to get a text input.
	/// </summary>
	public class XTextField : Border, ITextField
	{
		/// <summary>
		/// Canvas draws later children on top, so the order in which the boxes are added decides
		/// their stacking.
		/// </summary>
		private readonly Canvas textBoxHolder;
		private readonly TextBox textBox;
		/// <summary>
		/// Kept in step with textBox at all times, so switching IsMasked needs no copying.
		/// </summary>
		private readonly PasswordBox passwordBox;
		/// <summary>
		/// Disabled so it never takes focus or input; it shows through the half-transparent
		/// editable boxes.
		/// </summary>
		private readonly TextBox placeholderTextBox;

		/// <summary>
		/// Backs TextColour; the constructor sets it to black.
		/// </summary>
		private Colour textColour;
		/// <summary>
		/// Null until PlaceholderTextColour is set; while it is null, the placeholder follows
		/// TextColour as a lighter shade.
		/// </summary>
		private Colour? placeholderTextColour;
		private bool isMultiLine;
		/// <summary>
		/// Stays null until Font is first set, so the getter returns null before then.
		/// </summary>
		private Font font;
		private string placeholderText;

		/// <summary>
		/// The placeholder is added first so it sits underneath the editable boxes.
		/// </summary>
		public XTextField()
		{
			(this as Border).Child = this.textBoxHolder = new Canvas();

			this.placeholderTextBox = new TextBox
			{
				BorderThickness = new Thickness(),
				Background = (SolidColorBrush)Colour.Transparent,
				VerticalContentAlignment = VerticalAlignment.Center,
				IsEnabled = false,
			};
			this.textBoxHolder.Children.Add(this.placeholderTextBox);

			this.textBox = new TextBox
			{
				BorderThickness = new Thickness(),
				Background = (SolidColorBrush)Colour.White.WithAlpha(0.5f), // Overlay the placeholder
				VerticalContentAlignment = VerticalAlignment.Center,
			};
			this.textBox.TextChanged += this.OnTextChanged;
			this.textBoxHolder.Children.Add(this.textBox);

			// Starts Collapsed, so a new field is unmasked.
			this.passwordBox = new PasswordBox
			{
				Visibility = Visibility.Collapsed,
				BorderThickness = new Thickness(),
				Background = (SolidColorBrush)Colour.White.WithAlpha(0.5f), // Overlay the placeholder
				VerticalContentAlignment = VerticalAlignment.Center,
			};
			this.passwordBox.PasswordChanged += this.OnPasswordChanged;
			this.textBoxHolder.Children.Add(this.passwordBox);

			// These go through this class's own properties, which wrap the Border's brush,
			// thickness and corner radius.
			BorderColour = Colour.Black;
			BorderWidth = 1f;
			CornerRadius = 0f;
			BackgroundColour = Colour.White;
			base.Padding = new Thickness(5, 2, 5, 0);
			// TextColour is set last so that, with no placeholder colour chosen yet, the
			// placeholder also receives a lighter shade of black.
			TextColour = Colour.Black;
		}

		/// <summary>
		/// Both setters call this before changing anything, so a rejected combination leaves the
		/// field unchanged.
		/// </summary>
		void ValidateState(bool masked, bool multiline)
		{
			if (masked && multiline)
				throw new System.InvalidOperationException("XTextField cannot be both masked and multiline.");
		}

		void OnTextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
		{
			// Detaching the handler keeps OnPasswordChanged from copying the text back, which
			// would raise TextChanged a second time.
			this.passwordBox.PasswordChanged -= this.OnPasswordChanged;
			this.passwordBox.Password = this.textBox.Text;
			this.TextChanged?.Invoke(this, new UI.TextChangedEventArgs(this.textBox.Text));
			this.passwordBox.PasswordChanged += this.OnPasswordChanged;

			// Show/Hide placeholder text
			bool hasText = !string.IsNullOrEmpty(this.textBox.Text);

			// The placeholder is visible only while the text is null or empty.
			this.placeholderTextBox.Visibility = hasText ? Visibility.Collapsed : Visibility.Visible;
		}

		void OnPasswordChanged(object sender, RoutedEventArgs e)
		{
			// This mirrors OnTextChanged, with the roles of the two boxes swapped.
			this.textBox.TextChanged -= this.OnTextChanged;
			this.textBox.Text = this.passwordBox.Password;
			this.TextChanged?.Invoke(this, new UI.TextChangedEventArgs(this.passwordBox.Password));
			this.textBox.TextChanged += this.OnTextChanged;

			// Show/Hide placeholder text
			bool hasText = !string.IsNullOrEmpty(this.passwordBox.Password);

			this.placeholderTextBox.Visibility = hasText ? Visibility.Collapsed : Visibility.Visible;
		}

		/// <summary>
		/// The inner size is the new size minus CornerRadius and the padding on both sides, floored
		/// at 0. For example, 200×40 with radius 0 and padding (5,2,5,0) gives 190×38.
		/// </summary>
		protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
		{
			base.OnRenderSizeChanged(sizeInfo);

			// Resize inner elements on size change

			this.textBoxHolder.Width = System.Math.Max(0, sizeInfo.NewSize.Width - CornerRadius - Padding.Left - Padding.Right);
			this.textBoxHolder.Height = System.Math.Max(0, sizeInfo.NewSize.Height - CornerRadius - Padding.Top - Padding.Bottom);

			// Canvas does not stretch its children, so each box is sized to the holder explicitly.
			this.placeholderTextBox.Width = this.textBoxHolder.Width;
			this.placeholderTextBox.Height = this.textBoxHolder.Height;

			this.textBox.Width = this.textBoxHolder.Width;
			this.textBox.Height = this.textBoxHolder.Height;
			
			this.passwordBox.Width = this.textBoxHolder.Width;
			this.passwordBox.Height = this.textBoxHolder.Height;
		}

		/// <summary>
		/// Hidden visibility reads as not hidden; only Collapsed counts, and the setter uses
		/// Collapsed so a hidden field takes no layout space.
		/// </summary>
		public bool IsHidden
		{
			// Visibility is handled by the base class but we implement this as a legacy support mechanism
			get => Visibility == Visibility.Collapsed;
			set => Visibility = value ? Visibility.Collapsed : Visibility.Visible;
		}

		/// <summary>
		/// Hides the WPF double Width; the getter truncates toward zero when casting to int.
		/// </summary>
		public int Width
		{
			get => (int)this.GetWidth();
			set => base.Width = value;
		}

		public int Height
		{
			get => (int)this.GetHeight();
			set => base.Height = value;
		}

		/// <summary>
		/// Gives the same sizes without truncation.
		/// </summary>
		public float WidthFloat => (float)this.GetWidth();
		public float HeightFloat => (float)this.GetHeight();

		public Colour BackgroundColour
		{
			// Background is handled by the base class but we implement this as a legacy support mechanism
			get => (Background as SolidColorBrush)?.Color ?? Colour.Transparent;
			set => Background = new SolidColorBrush(value);
		}

		/// <summary>
		/// Empty here; it is virtual so a subclass can supply defaults.
		/// </summary>
		public virtual void ConfigureDefaults()
		{
		}

		public Colour BorderColour
		{
			get => (BorderBrush as SolidColorBrush)?.Color ?? Colour.Transparent;
			set => BorderBrush = new SolidColorBrush(value);
		}

		public float BorderWidth
		{
			// Reads only the left edge, while the setter applies one thickness to all four edges.
			get => (float)BorderThickness.Left;
			set => BorderThickness = new Thickness(value);
		}

		public float CornerRadius
		{
			// Reads only the top-left corner, while the setter rounds all four corners equally.
			get => (float)base.CornerRadius.TopLeft;
			set => base.CornerRadius = new CornerRadius(value);
		}

		public Font Font
		{
			get => this.font;
			set
			{
				// A null value is stored first and then throws NullReferenceException when
				// Typeface is accessed.
				this.font = value;

				this.textBox.FontFamily = this.passwordBox.FontFamily = this.placeholderTextBox.FontFamily = this.font.Typeface.FontFamily;
				// Size.Value is passed through to WPF FontSize without unit conversion.
				this.textBox.FontSize = this.passwordBox.FontSize = this.placeholderTextBox.FontSize = this.font.Size.Value;
				this.textBox.FontStyle = this.passwordBox.FontStyle = this.placeholderTextBox.FontStyle = this.font.Typeface.Style;
				this.textBox.FontWeight = this.passwordBox.FontWeight = this.placeholderTextBox.FontWeight = this.font.Typeface.Weight;
			}
		}

		public Colour TextColour
		{
			get => textColour;
			set
			{
				this.textColour = value;

				this.textBox.Foreground = (SolidColorBrush)value;
				this.passwordBox.Foreground = (SolidColorBrush)value;
				this.textBox.CaretBrush = (SolidColorBrush)value;
				this.passwordBox.CaretBrush = (SolidColorBrush)value;

				// With no explicit placeholder colour, the placeholder uses a lighter shade of the
				// text colour (level 2).
				if (!this.placeholderTextColour.HasValue)
					this.placeholderTextBox.Foreground = (SolidColorBrush)value.LighterShade(2f);
			}
		}

		public Colour PlaceholderTextColour
		{
			// When no placeholder colour is set, this returns the plain text colour, not the
			// lightened shade that is actually drawn.
			get => this.placeholderTextColour ?? this.textColour;
			set
			{
				// The property type is not nullable, so once set, the placeholder no longer
				// follows TextColour.
				this.placeholderTextColour = value;
				this.placeholderTextBox.Foreground = (SolidColorBrush)value;
			}
		}

		// The following are TextField specific

		public string Text
		{
			// Reading textBox is enough, because the password box always holds the same content.
			get => this.textBox.Text;
			set
			{
				// When the value differs, this assignment runs OnTextChanged, which has already
				// copied it to Password.
				this.textBox.Text = value;
				if (this.passwordBox.Password != value)    // A change of the text has set it already
					this.passwordBox.Password = value;
			}
		}

		public string PlaceholderText
		{
			// Returns the stored string rather than reading it back from the placeholder box.
			get => this.placeholderText;
			set
			{
				this.placeholderText = value;
				this.placeholderTextBox.Text = value;
			}
		}

		public bool IsMasked
		{
			// The masked state is derived from the password box's visibility rather than kept in a
			// field.
			get => this.passwordBox.Visibility == Visibility.Visible;
			set
			{
				this.ValidateState(value, this.IsMultiLine);

				if (value)
				{
					this.textBox.Visibility = Visibility.Collapsed;
					this.passwordBox.Visibility = Visibility.Visible;
				}
				else
				{
					this.textBox.Visibility = Visibility.Visible;
					this.passwordBox.Visibility = Visibility.Collapsed;
				}
			}
		}

		public bool IsMultiLine
		{
			get => this.isMultiLine;
			set
			{
				this.ValidateState(this.IsMasked, value);
				this.isMultiLine = value;

				// Only textBox gets return and wrapping settings; ValidateState ensures a
				// multi-line field is never showing the password box.
				this.textBox.AcceptsReturn = value;
				this.textBox.TextWrapping = value ? TextWrapping.Wrap : TextWrapping.NoWrap;
			}
		}

		public HorizontalGravity HorizontalGravity
		{
			get
			{
				// Reads textBox only; Left, Stretch and any other alignment map to Left.
				switch (this.textBox.HorizontalContentAlignment)
				{
					case System.Windows.HorizontalAlignment.Center: return HorizontalGravity.Centre;
					case System.Windows.HorizontalAlignment.Right: return HorizontalGravity.Right;
					default: return HorizontalGravity.Left;
				}
			}
			set
			{
				// Center is an alias of Centre, so both reach the first case; any unlisted value
				// falls back to Left.
				switch (value)
				{
					case HorizontalGravity.Centre:
						this.textBox.HorizontalContentAlignment = System.Windows.HorizontalAlignment.Center;
						this.passwordBox.HorizontalContentAlignment = System.Windows.HorizontalAlignment.Center;
						this.placeholderTextBox.HorizontalContentAlignment = System.Windows.HorizontalAlignment.Center;
						break;

					case HorizontalGravity.Right:
						this.textBox.HorizontalContentAlignment = System.Windows.HorizontalAlignment.Right;
						this.passwordBox.HorizontalContentAlignment = System.Windows.HorizontalAlignment.Right;
						this.placeholderTextBox.HorizontalContentAlignment = System.Windows.HorizontalAlignment.Right;
						break;

					default:
						this.textBox.HorizontalContentAlignment = System.Windows.HorizontalAlignment.Left;
						this.passwordBox.HorizontalContentAlignment = System.Windows.HorizontalAlignment.Left;
						this.placeholderTextBox.HorizontalContentAlignment = System.Windows.HorizontalAlignment.Left;
						break;
				}
			}
		}

		public VerticalGravity VerticalGravity
		{
			get
			{
				// Center, Stretch and any other alignment read back as Middle.
				switch (this.textBox.VerticalContentAlignment)
				{
					case System.Windows.VerticalAlignment.Top: return VerticalGravity.Top;
					case System.Windows.VerticalAlignment.Bottom: return VerticalGravity.Bottom;
					default: return VerticalGravity.Middle;
				}
			}
			set
			{
				// Any value other than Top or Bottom sets Center on all three boxes.
				switch (value)
				{
					case VerticalGravity.Top:
						this.textBox.VerticalContentAlignment = System.Windows.VerticalAlignment.Top;
						this.passwordBox.VerticalContentAlignment = System.Windows.VerticalAlignment.Top;
						this.placeholderTextBox.VerticalContentAlignment = System.Windows.VerticalAlignment.Top;
						break;

					case VerticalGravity.Bottom:
						this.textBox.VerticalContentAlignment = System.Windows.VerticalAlignment.Bottom;
						this.passwordBox.VerticalContentAlignment = System.Windows.VerticalAlignment.Bottom;
						this.placeholderTextBox.VerticalContentAlignment = System.Windows.VerticalAlignment.Bottom;
						break;

					default:
						this.textBox.VerticalContentAlignment = System.Windows.VerticalAlignment.Center;
						this.passwordBox.VerticalContentAlignment = System.Windows.VerticalAlignment.Center;
						this.placeholderTextBox.VerticalContentAlignment = System.Windows.VerticalAlignment.Center;
						break;
				}
			}
		}

		/// <summary>
		/// Raised once per edit from either box's change handler, carrying the new text.
		/// </summary>
		public event System.EventHandler<TextChangedEventArgs> TextChanged;
	}
}

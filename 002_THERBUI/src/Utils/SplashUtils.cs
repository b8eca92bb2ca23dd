using Eto.Drawing;
using Eto.Forms;
using System;
using System.Drawing.Imaging;
using System.IO;
using Rhino;
using Color = Eto.Drawing.Color;
using Image = Eto.Drawing.Image;
using Size = Eto.Drawing.Size;

namespace THERB_UI.Utils
{
	/// <summary>
	/// Borderless topmost splash that stays fully opaque for DISPLAY_DURATION_MS, then fades out
	/// over FADE_OUT_DURATION_MS and closes itself.
	/// </summary>
	public class SplashWindow : Form
	{
		private const int DISPLAY_DURATION_MS = 2000;
		private const int FADE_OUT_DURATION_MS = 1000;
		private const int FADE_OUT_STEPS = 25;

		private UITimer? displayTimer;
		private UITimer? fadeTimer;

		public SplashWindow()
		{
			InitializeComponent();

			// Cleanup timers before window closes
			this.Closing += (sender, e) => CleanupTimers();
		}

		private void InitializeComponent()
		{
			Title = "THERB";
			WindowStyle = WindowStyle.None;
			Resizable = false;
			ShowInTaskbar = false;
			Topmost = true;
			Opacity = 1.0;
			BackgroundColor = Colors.White;

			// Try to load your actual logo image first
			Bitmap? logoBitmap = null;
			try
			{
				// Get the logo from project resources (using the properties in .csproj)
				var logoImage = Properties.Resources.ThermalOneLogo;
				if (logoImage != null)
				{
					// Convert to Eto Bitmap
					using var stream = new MemoryStream();
					logoImage.Save(stream, ImageFormat.Png);
					stream.Position = 0;
					logoBitmap = new Bitmap(stream);
				}
			}
			catch
			{
				// Logo not found or failed to load, will use fallback
			}

			if (logoBitmap != null)
			{
				// Use the actual logo image and size window to match logo dimensions
				Size = new Size(logoBitmap.Width, logoBitmap.Height);

				var imageView = new ImageView
				{
					Image = logoBitmap,
					Size = new Size(logoBitmap.Width, logoBitmap.Height)
				};

				var pixelLayout = new PixelLayout();
				pixelLayout.Add(imageView, 0, 0);
				Content = pixelLayout;
			}
			else
			{
				// Fallback to text-based splash screen
				Size = new Size(500, 350);

				var logoLayout = new StackLayout
				{
					Spacing = 10,
					HorizontalContentAlignment = HorizontalAlignment.Center,
					VerticalContentAlignment = VerticalAlignment.Center
				};

				logoLayout.Items.Add(new Label
				{
					Text = "ThermalOne",
					Font = new Font(SystemFont.Bold, 24),
					TextColor = Colors.DarkBlue,
					VerticalAlignment = VerticalAlignment.Center,
					TextAlignment = TextAlignment.Center
				});

				logoLayout.Items.Add(new Label
				{
					Text = "Building Thermal Environment Simulation",
					Font = new Font(SystemFont.Default, 10),
					TextColor = Colors.Gray,
					VerticalAlignment = VerticalAlignment.Center,
					TextAlignment = TextAlignment.Center
				});

				logoLayout.Items.Add(new Label
				{
					Text = "Starting...",
					Font = new Font(SystemFont.Default, 9),
					TextColor = Colors.Silver,
					VerticalAlignment = VerticalAlignment.Center,
					TextAlignment = TextAlignment.Center
				});

				var mainLayout = new TableLayout
				{
					Padding = 20,
					Spacing = new Eto.Drawing.Size(5, 5),
					Rows =
					{
						new TableRow(
							new TableCell(logoLayout, true)
						)
					}
				};

				Content = mainLayout;
			}

			// Center on screen
			var screen = Screen.PrimaryScreen.WorkingArea;
			Location = new Point(
				(int)((screen.Width - Size.Width) / 2),
				(int)((screen.Height - Size.Height) / 2)
			);

			// Handle window shown event to ensure it stays on top
			Shown += (sender, e) =>
			{
				BringToFront();
			};
		}

		private void CleanupTimers()
		{
			// Critical: Stop and dispose timers properly
			if (displayTimer != null)
			{
				displayTimer.Stop();
				displayTimer.Dispose();
				displayTimer = null;
			}

			if (fadeTimer != null)
			{
				fadeTimer.Stop();
				fadeTimer.Dispose();
				fadeTimer = null;
			}
		}

		private void StartFadeOut(Action? onComplete)
		{
			var currentStep = 0;

			// UITimer.Interval is in seconds: 1000 / 1000.0 / 25 = 0.04 s per tick, and each tick
			// lowers opacity by 1/25, reaching 0 on step 25.
			fadeTimer = new UITimer
			{
				Interval = FADE_OUT_DURATION_MS / 1000.0 / FADE_OUT_STEPS
			};

			fadeTimer.Elapsed += (sender, e) =>
			{
				currentStep++;
				Opacity = 1.0 - (currentStep / (double)FADE_OUT_STEPS);

				if (currentStep >= FADE_OUT_STEPS)
				{
					// Stop and dispose timer
					fadeTimer.Stop();
					fadeTimer.Dispose();
					fadeTimer = null;

                    // Close the window on the UI thread
                    Eto.Forms.Application.Instance.AsyncInvoke(() =>
                    {
                        // Closing runs CleanupTimers, which finds fadeTimer already null and so
                        // skips a second dispose.
                        Close();
                        onComplete?.Invoke();
                    });
                }
			};

			fadeTimer.Start();
		}

		// Static method to safely show the splash screen
		public static void ShowSplash(Action? onShown = null)
		{
			try
			{
				RhinoApp.InvokeOnUiThread(() =>
				{
					var splash = new SplashWindow();

					// Call onShown after the window is actually displayed
					EventHandler<EventArgs>? shownHandler = null;
					shownHandler = (sender, e) =>
					{
						// Detached on first use so onShown runs at most once even if Shown fires
						// again.
						splash.Shown -= shownHandler;

						// Use a small delay to ensure window is fully displayed
						var callbackTimer = new UITimer
						{
							Interval = 0.05  // 50ms delay
						};
						EventHandler<EventArgs>? callbackElapsed = null;
						callbackElapsed = (s, args) =>
						{
							callbackTimer.Elapsed -= callbackElapsed;
							callbackTimer.Stop();
							callbackTimer.Dispose();
							onShown?.Invoke();
						};
						callbackTimer.Elapsed += callbackElapsed;
						callbackTimer.Start();
					};
					// Attached before Show() so the handler is in place when the window appears.
					splash.Shown += shownHandler;

					splash.Show();

					// Start display timer
					splash.displayTimer = new UITimer
					{
						Interval = DISPLAY_DURATION_MS / 1000.0
					};

					// Critical: Handle timer elapsed event properly
					EventHandler<EventArgs>? displayElapsed = null;
					displayElapsed = (sender, e) =>
					{
						// Properly unsubscribe from event
						splash.displayTimer.Elapsed -= displayElapsed;
						splash.displayTimer.Stop();
						splash.displayTimer.Dispose();
						// Cleared so CleanupTimers on close does not stop or dispose it again.
						splash.displayTimer = null;

						splash.StartFadeOut(null);  // No callback needed here
					};

					splash.displayTimer.Elapsed += displayElapsed;
					splash.displayTimer.Start();
				});
			}
			catch
			{
				// Fail silently if splash screen cannot be displayed
				onShown?.Invoke();
			}
		}
	}
}

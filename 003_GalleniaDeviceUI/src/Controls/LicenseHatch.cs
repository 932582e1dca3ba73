/*
 * Paints a translucent red tint with parallel 45-degree red stripes over its bounds, ignores input
 * and clips the stripes to its own area. Its visibility follows TileVisible on the shared
 * LicenseNotice.State through a binding.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Data;
using Avalonia.Media;
namespace Gallenia.Device.UI.Controls;

// Red warning diagonals over a red tint, visible only while the license notice's tile is.
public sealed class LicenseHatch : Control
{
 const double Gap = 26;
 static readonly IPen Stripe = new Pen(new SolidColorBrush(Color.FromArgb(85, 229, 57, 53)), 6);
 static readonly IBrush Tint = new SolidColorBrush(Color.FromArgb(38, 183, 28, 28));

 public LicenseHatch()
 {
  IsHitTestVisible = false;
  ClipToBounds = true;
  Bind(IsVisibleProperty, new Binding("TileVisible") { Source = LicenseNotice.State });
 }

 public override void Render(DrawingContext context)
 {
  var width = Bounds.Width;
  var height = Bounds.Height;
  if (width <= 0 || height <= 0)
  {
   return;
  }
  context.FillRectangle(Tint, new Rect(Bounds.Size));
  // Starting at -height lets stripes that begin left of the control still cross its lower-left
  // area. Each line runs down-right by height, and starts are 26 apart.
  for (double start = -height; start < width + height; start += Gap)
  {
   context.DrawLine(Stripe, new Point(start, 0), new Point(start + height, height));
  }
 }
}

/*
 * Draws a bitmap scaled to fit and centred in the control, optionally cropped around a face box
 * and outlined with an accent rectangle. The face box holds fractions of the image size, which
 * Render turns into image pixels. With Zoom on, it crops the image to the area around the face.
 * ImageBounds then fits that area into the control, and the face rectangle is mapped through the
 * same scale.
 */
#nullable enable

using System;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Media;
using Avalonia.Media.Imaging;
using Avalonia.Markup.Xaml.MarkupExtensions;
using Gallenia.Device.Contracts;

namespace Gallenia.Device.UI.Views;

public sealed class FaceEventDetailImage : Control
{
    public static readonly StyledProperty<Bitmap?> ImageProperty = AvaloniaProperty.Register<FaceEventDetailImage, Bitmap?>(nameof(Image));
    public static readonly StyledProperty<AnalyticsFaceBox?> BoxProperty = AvaloniaProperty.Register<FaceEventDetailImage, AnalyticsFaceBox?>(nameof(Box));
    public static readonly StyledProperty<bool> HighlightProperty = AvaloniaProperty.Register<FaceEventDetailImage, bool>(nameof(Highlight));
    public static readonly StyledProperty<bool> ZoomProperty = AvaloniaProperty.Register<FaceEventDetailImage, bool>(nameof(Zoom));
    public static readonly StyledProperty<IBrush?> AccentProperty = AvaloniaProperty.Register<FaceEventDetailImage, IBrush?>(nameof(Accent));

    public Bitmap? Image { get => GetValue(ImageProperty); set => SetValue(ImageProperty, value); }
    public AnalyticsFaceBox? Box { get => GetValue(BoxProperty); set => SetValue(BoxProperty, value); }
    public bool Highlight { get => GetValue(HighlightProperty); set => SetValue(HighlightProperty, value); }
    public bool Zoom { get => GetValue(ZoomProperty); set => SetValue(ZoomProperty, value); }
    public IBrush? Accent { get => GetValue(AccentProperty); set => SetValue(AccentProperty, value); }

    /// <summary>
    /// Changing any of the five properties schedules a redraw.
    /// </summary>
    static FaceEventDetailImage() => AffectsRender<FaceEventDetailImage>(ImageProperty, BoxProperty, HighlightProperty, ZoomProperty, AccentProperty);

    public FaceEventDetailImage()
    {
        FlowDirection = FlowDirection.LeftToRight;
        // A dynamic resource binding lets the outline colour follow theme resource changes.
        Bind(AccentProperty, new DynamicResourceExtension("GalleniaTealBrush"));
    }

    /// <summary>
    /// Uses one uniform scale so the aspect ratio is kept, and centres the result. For a 200x100
    /// source in a 100x100 target, the scale is 0.5, giving (0, 25, 100, 50).
    /// </summary>
    public static Rect ImageBounds(Size source, Size target)
    {
        double scale = Math.Min(target.Width / source.Width, target.Height / source.Height);
        var size = new Size(source.Width * scale, source.Height * scale);
        return new((target.Width - size.Width) / 2, (target.Height - size.Height) / 2, size.Width, size.Height);
    }

    public override void Render(DrawingContext context)
    {
        if (Image is null || Bounds.Width <= 0 || Bounds.Height <= 0) return;
        var source = new Rect(Image.Size);
        Rect? faceRect = null; var box = Box;
        // A NaN or infinite value in any field makes the sum non-finite, so one check rejects them
        // all.
        if (box is not null && double.IsFinite(box.X + box.Y + box.Width + box.Height) && box.Width > 0 && box.Height > 0)
        {
            // The final intersect trims a box whose X plus Width runs past the image edge.
            faceRect = new(Math.Clamp(box.X, 0, 1) * source.Width, Math.Clamp(box.Y, 0, 1) * source.Height, Math.Clamp(box.Width, 0, 1) * source.Width, Math.Clamp(box.Height, 0, 1) * source.Height); faceRect = faceRect.Value.Intersect(source);
        }
        // Adds 35% of the face size on each side, so 1.7 times the face, clipped to the image. A
        // 100x100 face at (200,200) gives (165,165,170,170).
        if (Zoom && faceRect is { Width: > 0, Height: > 0 } rect) { source = new Rect(rect.X - rect.Width * 0.35, rect.Y - rect.Height * 0.35, rect.Width * 1.7, rect.Height * 1.7).Intersect(source); }
        var destination = ImageBounds(source.Size, Bounds.Size);
        context.DrawImage(Image, source, destination);
        // Shifts the face by the crop origin, then scales it by destination size over source size.
        if (Highlight && faceRect is { } face && Accent is { } accent)
            context.DrawRectangle(null, new Pen(accent, 3), new Rect(destination.X + (face.X - source.X) * destination.Width / source.Width, destination.Y + (face.Y - source.Y) * destination.Height / source.Height, face.Width * destination.Width / source.Width, face.Height * destination.Height / source.Height), 6, 6);
    }
}

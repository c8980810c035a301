// Stand-in for Mono.Android written for this project: android.graphics.drawable.
using System;
using Android.Content.Res;
using Android.Runtime;

namespace Android.Graphics.Drawables
{
    public class Drawable : Java.Lang.Object
    {
        public Drawable()
        {
        }

        protected Drawable(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        /// <summary>The drawable resource it was made from (0 when made in code).</summary>
        public int ResourceId { get; set; }

        public Rect Bounds { get; private set; } = new Rect();

        public virtual int IntrinsicWidth => -1;

        public virtual int IntrinsicHeight => -1;

        public int Alpha { get; set; } = 255;

        public ColorFilter ColorFilter { get; private set; }

        public ICallback Callback { get; set; }

        public void SetBounds(int left, int top, int right, int bottom) => Bounds = new Rect(left, top, right, bottom);

        public void SetColorFilter(ColorFilter colorFilter) => ColorFilter = colorFilter;

        public void SetColorFilter(Color color, PorterDuff.Mode mode) => ColorFilter = new PorterDuffColorFilter(color, mode);

        public void ClearColorFilter() => ColorFilter = null;

        /// <summary>
        /// Both tint methods ignore their argument in this stub, so drawing never shows a tint,
        /// unlike Android, which tints the drawable.
        /// </summary>
        public void SetTint(int tintColor)
        {
        }

        public void SetTintList(ColorStateList tint)
        {
        }

        public virtual void Draw(Canvas canvas)
        {
        }

        public Drawable Mutate() => this;

        public void InvalidateSelf() => Callback?.InvalidateDrawable(this);

        public static Drawable CreateFromPath(string pathName) => new BitmapDrawable(null, BitmapFactory.DecodeFile(pathName));

        public interface ICallback : IJavaObject
        {
            void InvalidateDrawable(Drawable who);

            void ScheduleDrawable(Drawable who, Java.Lang.IRunnable what, long when);

            void UnscheduleDrawable(Drawable who, Java.Lang.IRunnable what);
        }
    }

    public class BitmapDrawable : Drawable
    {
        public BitmapDrawable(Bitmap bitmap)
        {
            Bitmap = bitmap;
        }

        public BitmapDrawable(Resources res, Bitmap bitmap)
        {
            Bitmap = bitmap;
        }

        public Bitmap Bitmap { get; }

        public override int IntrinsicWidth => Bitmap?.Width ?? -1;

        public override int IntrinsicHeight => Bitmap?.Height ?? -1;

        public override void Draw(Canvas canvas)
        {
            if (Bitmap != null)
            {
                canvas.DrawBitmap(Bitmap, null, Bounds, null);
            }
        }
    }

    public class ColorDrawable : Drawable
    {
        public ColorDrawable()
        {
        }

        public ColorDrawable(Color color)
        {
            Color = color;
        }

        public Color Color { get; set; }

        /// <summary>
        /// Clears the whole canvas to Color, ignoring Bounds, Alpha and ColorFilter, unlike
        /// Android, which fills only the bounds rectangle.
        /// </summary>
        public override void Draw(Canvas canvas) => canvas.DrawColor(Color);
    }

    public class GradientDrawable : Drawable
    {
        public Color Color { get; private set; }

        public float CornerRadius { get; set; }

        public void SetColor(int argb) => Color = new Color(argb);

        public void SetColor(Color color) => Color = color;

        /// <summary>
        /// SetStroke and SetShape have empty bodies here, so they change nothing, unlike Android,
        /// which draws the stroke and the chosen shape.
        /// </summary>
        public void SetStroke(int width, Color color)
        {
        }

        public void SetCornerRadius(float radius) => CornerRadius = radius;

        public void SetShape(ShapeType shape)
        {
        }
    }

    public enum ShapeType
    {
        Rectangle = 0,
        Oval = 1,
        Line = 2,
        Ring = 3,
    }

    public class LayerDrawable : Drawable
    {
        public LayerDrawable(Drawable[] layers)
        {
            Layers = layers;
        }

        public Drawable[] Layers { get; }
    }

    public class AnimationDrawable : Drawable
    {
        public bool IsRunning { get; private set; }

        /// <summary>
        /// Only the flag changes here; unlike Android, no frames are ever advanced.
        /// </summary>
        public void Start() => IsRunning = true;

        public void Stop() => IsRunning = false;
    }
}

// Stand-in for the SignaturePad control written for this project: the pad keeps the strokes it is
// given (the host example signs with AddStroke) and draws them into a bitmap with GetImage.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace SignaturePad
{
    /// <summary>
    /// Keeps the signature as a list of point arrays, one per stroke, and copies each array on the
    /// way in and on the way out. AddStroke, LoadStrokes, LoadPoints and Clear change that list and
    /// raise SignatureChanged, along with StrokeCompleted or Cleared where they apply. Null and
    /// empty strokes are dropped. Points joins the strokes with PointF.Empty between them, and
    /// LoadPoints splits the list again on that marker, so any point at 0,0 is read as a separator.
    /// GetImage draws the strokes into a new bitmap, cropped when asked to their bounds plus half
    /// the stroke width plus one.
    /// </summary>
    public class SignaturePadView : RelativeLayout
    {
        readonly List<PointF[]> _strokes = new List<PointF[]>();

        public SignaturePadView(Context context) : base(context)
        {
            Initialize();
        }

        public SignaturePadView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Initialize();
        }

        public SignaturePadView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
            Initialize();
        }

        protected SignaturePadView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
            Initialize();
        }

        void Initialize()
        {
            SignaturePrompt = new TextView(Context) { Text = "X" };
            SignatureLine = new View(Context);
            Caption = new TextView(Context) { Text = "Sign here" };
            ClearLabel = new TextView(Context) { Text = "Clear" };
            ClearLabel.Click += (s, e) => Clear();
            AddView(SignaturePrompt);
            AddView(SignatureLine);
            AddView(Caption);
            AddView(ClearLabel);
        }

        public TextView SignaturePrompt { get; private set; }

        public View SignatureLine { get; private set; }

        public TextView Caption { get; private set; }

        public TextView ClearLabel { get; private set; }

        public global::Android.Graphics.Color StrokeColor { get; set; } = global::Android.Graphics.Color.Black;

        public float StrokeWidth { get; set; } = 2f;

        public new global::Android.Graphics.Color BackgroundColor { get; set; } = global::Android.Graphics.Color.White;

        public bool IsBlank => _strokes.Count == 0;

        public event EventHandler SignatureChanged;

        public event EventHandler StrokeCompleted;

        public event EventHandler Cleared;

        /// <summary>The strokes, one array of points each.</summary>
        public PointF[][] Strokes => _strokes.Select(s => s.ToArray()).ToArray();

        /// <summary>All points; strokes are separated by PointF.Empty.</summary>
        public PointF[] Points
        {
            get
            {
                var points = new List<PointF>();
                foreach (var stroke in _strokes)
                {
                    if (points.Count > 0)
                    {
                        points.Add(PointF.Empty);
                    }
                    points.AddRange(stroke);
                }
                return points.ToArray();
            }
        }

        /// <summary>The user draws one stroke.</summary>
        public void AddStroke(PointF[] stroke)
        {
            if (stroke == null || stroke.Length == 0)
            {
                return;
            }
            _strokes.Add(stroke.ToArray());
            StrokeCompleted?.Invoke(this, EventArgs.Empty);
            SignatureChanged?.Invoke(this, EventArgs.Empty);
        }

        public void LoadStrokes(PointF[][] strokes)
        {
            _strokes.Clear();
            _strokes.AddRange(strokes.Where(s => s != null && s.Length > 0).Select(s => s.ToArray()));
            SignatureChanged?.Invoke(this, EventArgs.Empty);
        }

        public void LoadPoints(PointF[] points)
        {
            _strokes.Clear();
            var current = new List<PointF>();
            foreach (var point in points ?? new PointF[0])
            {
                if (point.IsEmpty)
                {
                    if (current.Count > 0)
                    {
                        _strokes.Add(current.ToArray());
                    }
                    current.Clear();
                }
                else
                {
                    current.Add(point);
                }
            }
            if (current.Count > 0)
            {
                _strokes.Add(current.ToArray());
            }
            SignatureChanged?.Invoke(this, EventArgs.Empty);
        }

        public void Clear()
        {
            _strokes.Clear();
            Cleared?.Invoke(this, EventArgs.Empty);
            SignatureChanged?.Invoke(this, EventArgs.Empty);
        }

        RectangleF Bounds()
        {
            var points = _strokes.SelectMany(s => s).ToList();
            if (points.Count == 0)
            {
                return RectangleF.Empty;
            }
            var pad = StrokeWidth / 2 + 1;
            var left = points.Min(p => p.X) - pad;
            var top = points.Min(p => p.Y) - pad;
            return new RectangleF(left, top, points.Max(p => p.X) + pad - left, points.Max(p => p.Y) + pad - top);
        }

        public global::Android.Graphics.Bitmap GetImage(bool shouldCrop = true, bool keepAspectRatio = true) => GetImage(StrokeColor, BackgroundColor, shouldCrop, keepAspectRatio);

        public global::Android.Graphics.Bitmap GetImage(global::Android.Graphics.Color strokeColor, global::Android.Graphics.Color fillColor, bool shouldCrop = true, bool keepAspectRatio = true)
        {
            var bounds = Bounds();
            var width = Width > 0 ? Width : (int)Math.Ceiling(Math.Max(1, bounds.Right));
            var height = Height > 0 ? Height : (int)Math.Ceiling(Math.Max(1, bounds.Bottom));
            var area = shouldCrop && !bounds.IsEmpty ? bounds : new RectangleF(0, 0, width, height);
            var bitmap = global::Android.Graphics.Bitmap.CreateBitmap(Math.Max(1, (int)Math.Ceiling(area.Width)), Math.Max(1, (int)Math.Ceiling(area.Height)), global::Android.Graphics.Bitmap.Config.Argb8888);
            var canvas = new global::Android.Graphics.Canvas(bitmap);
            canvas.DrawColor(fillColor);
            canvas.Translate(-area.Left, -area.Top);
            var paint = new global::Android.Graphics.Paint { Color = strokeColor, StrokeWidth = StrokeWidth, AntiAlias = true, StrokeCap = global::Android.Graphics.Paint.Cap.Round, StrokeJoin = global::Android.Graphics.Paint.Join.Round };
            paint.SetStyle(global::Android.Graphics.Paint.Style.Stroke);
            foreach (var stroke in _strokes)
            {
                var path = new global::Android.Graphics.Path();
                path.MoveTo(stroke[0].X, stroke[0].Y);
                foreach (var point in stroke.Skip(1))
                {
                    path.LineTo(point.X, point.Y);
                }
                if (stroke.Length == 1)
                {
                    canvas.DrawPoint(stroke[0].X, stroke[0].Y, paint);
                }
                canvas.DrawPath(path, paint);
            }
            return bitmap;
        }

        public global::Android.Graphics.Bitmap GetImage(global::Android.Graphics.Color strokeColor, global::Android.Graphics.Color fillColor, System.Drawing.SizeF size, bool shouldCrop = true, bool keepAspectRatio = true)
        {
            var image = GetImage(strokeColor, fillColor, shouldCrop, keepAspectRatio);
            // keepAspectRatio is ignored and the image is stretched to the exact size in both
            // directions, while the library keeps the aspect ratio when that flag is set.
            return global::Android.Graphics.Bitmap.CreateScaledBitmap(image, Math.Max(1, (int)size.Width), Math.Max(1, (int)size.Height), true);
        }
    }
}

namespace SignaturePad
{
    /// <summary>The pad as the app's layouts and bindings use it (a SignaturePadView).</summary>
    public class CustomSignaturePadView : SignaturePadView
    {
        public CustomSignaturePadView(Context context) : base(context)
        {
        }

        public CustomSignaturePadView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public CustomSignaturePadView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
        }

        protected CustomSignaturePadView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }
    }
}

namespace SignaturePad.Android
{
    /// <summary>The Android view the app's layouts use; it is the package's CustomSignaturePadView.</summary>
    public class CustomSignaturePadView : SignaturePad.CustomSignaturePadView
    {
        public CustomSignaturePadView(Context context) : base(context)
        {
        }

        public CustomSignaturePadView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public CustomSignaturePadView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
        }

        protected CustomSignaturePadView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }
    }
}

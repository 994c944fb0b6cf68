/*
 * Draws a circular progress gauge with SkiaSharp: a dashed 270° background track, a dashed arc
 * over it whose length follows Progress, a filled inner disc and two centred text labels. Every
 * bindable property shares one change handler that invalidates the surface, so setting any of them
 * leads to a full repaint through OnPaintSurface. OnPaintSurface moves the origin to the view's
 * centre, scales to a fixed logical coordinate space, and calls the four drawing helpers from back
 * to front. Each helper builds its own paint from the current property values.
 */
using SkiaSharp;
using SkiaSharp.Views.Forms;
using System;
using Xamarin.Forms;
using Color = Xamarin.Forms.Color;

namespace Valbedor.Controls
{

    public class CircleProgress : SKCanvasView
    {
        /// <summary>
        /// Half the side of the square the arcs are fitted into, in logical units before scaling.
        /// </summary>
        private const float rectSize = 100.000f;
		/// <summary>
		/// Skia measures angles in degrees clockwise from the 3 o'clock direction, so 135 starts
		/// the arc at the lower left and a 270 sweep ends it at the lower right, leaving a 90° gap
		/// at the bottom.
		/// </summary>
		private const float StartAngle = 135;
        private const float SweepAngle = 270;
		/// <summary>
		/// Dash on/off lengths in logical units, shared by both arcs so their dashes line up.
		/// </summary>
		private float[] DashEffect = new float[] { 1.4f, 2 };


		public static readonly BindableProperty ProgressFontSizeProperty = 
			BindableProperty.Create(propertyName: "ProgressFontSize",
			returnType: typeof(float),
			declaringType: typeof(CircleProgress),
			defaultValue: 48.0f,
			propertyChanged: OnPropertyChanged);		
        
		public static readonly BindableProperty StrokeWidthProperty = 
			BindableProperty.Create(propertyName: "StrokeWidth",
			returnType: typeof(float),
			declaringType: typeof(CircleProgress),
			defaultValue: 10.0f,
			propertyChanged: OnPropertyChanged);

		public static readonly BindableProperty ProgressProperty = 
			BindableProperty.Create(propertyName: "Progress",
			returnType: typeof(float),
			declaringType: typeof(CircleProgress),
			defaultValue: 0.0f,
			propertyChanged: OnPropertyChanged);

        public static readonly BindableProperty ProgressLabelProperty = BindableProperty.Create(
            "ProgressLabel", typeof(string),typeof(CircleProgress),defaultValue: "",
            propertyChanged: OnPropertyChanged);

        public static readonly BindableProperty TitleLabelProperty = BindableProperty.Create(
           "TitleLabel", typeof(string), typeof(CircleProgress), defaultValue: "",
           propertyChanged: OnPropertyChanged);

        public static readonly BindableProperty ProgressBackgroundColorProperty = 
			BindableProperty.Create("ProgressBackgroundColor", typeof(Color), 
			typeof(CircleProgress),defaultValue: Color.Default, propertyChanged: OnPropertyChanged);

		public static readonly BindableProperty ProgressColorProperty = 
			BindableProperty.Create("ProgressColor", typeof(Color),
			typeof(CircleProgress),defaultValue: Color.Blue,propertyChanged: OnPropertyChanged);

		public static readonly BindableProperty CircleBackgroundColorProperty = 
			BindableProperty.Create("CircleBackgroundColor", typeof(Color),
			typeof(CircleProgress),defaultValue: Color.Blue,propertyChanged: OnPropertyChanged);

		public static readonly BindableProperty ProgressLabelColorProperty = 
			BindableProperty.Create("ProgressLabelColor", typeof(Color),
			typeof(CircleProgress),defaultValue: Color.Black,propertyChanged: OnPropertyChanged);

		public static readonly BindableProperty TitleLabelColorProperty =
			BindableProperty.Create("TitleLabelColor", typeof(Color),
			typeof(CircleProgress), defaultValue: Color.Black, propertyChanged: OnPropertyChanged);

		/// <summary>
		/// Requests an 800 by 800 size by default; drawing adapts to whatever size is actually
		/// given.
		/// </summary>
		public CircleProgress()
		{
            WidthRequest = 800;
            HeightRequest = 800;

		}

		public float StrokeWidth
        {
            get { return (float)GetValue(StrokeWidthProperty); }
            set { SetValue(StrokeWidthProperty, value); }
        }

        public float Progress
        {
            get { return (float)GetValue(ProgressProperty); }
            set { SetValue(ProgressProperty, value); }
        }

        public float ProgressFontSize 
        {
			get { return (float)GetValue(ProgressFontSizeProperty); }
			set { SetValue(ProgressFontSizeProperty, value); }
        }

        public string ProgressLabel 
        {
            get { return (string)GetValue(ProgressLabelProperty); }
            set { SetValue(ProgressLabelProperty, value); }
        }

        public string TitleLabel
        {
            get { return (string)GetValue(TitleLabelProperty); }
            set { SetValue(TitleLabelProperty, value); }
        }

        public Color ProgressBackgroundColor
        {
            get { return (Color)GetValue(ProgressBackgroundColorProperty); }
            set { SetValue(ProgressBackgroundColorProperty, value); }
        }

        public Color ProgressColor
        {
            get { return (Color)GetValue(ProgressColorProperty); }
            set { SetValue(ProgressColorProperty, value); }
        }

        public Color CircleBackgroundColor
        {
            get { return (Color)GetValue(CircleBackgroundColorProperty); }
            set { SetValue(CircleBackgroundColorProperty, value); }
        }

        public Color ProgressLabelColor 
        {
			get { return (Color)GetValue(ProgressLabelColorProperty); }
			set { SetValue(ProgressLabelColorProperty, value); }
        }

        public Color TitleLabelColor
        {
			get { return (Color)GetValue(TitleLabelColorProperty); }
			set { SetValue(TitleLabelColorProperty, value); }
        }

		/// <summary>
		/// Redraws the whole gauge on each invalidation, working in a logical space centred on the
		/// origin.
		/// </summary>
		protected override void OnPaintSurface(SKPaintSurfaceEventArgs e)
		{
			base.OnPaintSurface(e);

            var canvas = e.Surface.Canvas;
            canvas.Clear();

            int width = e.Info.Width;
			int height = e.Info.Height;

			canvas.Save();
			// Moves the origin to the canvas centre, so the arcs, the disc and the labels are all
			// placed relative to (0,0).
			canvas.Translate(width / 2, height / 2);
			// Uses the smaller of the two factors so the drawing fits both dimensions; for 800×800
			// pixels this is min(3.81, 1.90) = 1.90, so height decides the scale.
			canvas.Scale(Math.Min((float)width / 210, (float)height / 420));

            var center = new SKPoint(0,0);
            var rect = new SKRect(-rectSize, -rectSize, rectSize, rectSize);
            // Shrinks the ±100 square to ±90, so both arcs have a radius of 90 logical units.
            rect.Inflate(-10, -10);

            // Order matters: the progress arc must follow the track to sit on top of it, and the
            // labels must come after the disc or they would be hidden.
            DrawBackgroundArch(canvas, rect);
            DrawProgressArch(canvas, rect);
			DrawBackgroundCircle(canvas, center);
            DrawProgressLabel(canvas);


			// Undoes the translate and scale so they do not build up across repaints.
			canvas.Restore();


		}

		/// <summary>
		/// Shared by every bindable property, so any change in value schedules a repaint.
		/// </summary>
		private static void OnPropertyChanged(BindableObject bindable, object oldVal, object newVal)
		{
		    (bindable as CircleProgress)?.InvalidateSurface();
		}

		private void DrawBackgroundArch(SKCanvas canvas,SKRect rect)
		{
            var paint = new SKPaint
            {
				IsAntialias = true,
				Style = SKPaintStyle.Stroke,                             
				Color = ProgressBackgroundColor.ToSKColor(),
                StrokeWidth = StrokeWidth,
                PathEffect = SKPathEffect.CreateDash(DashEffect, 0)
            };

            using(var path = new SKPath())
            { 
                // Always draws the full 270° sweep, whatever Progress is.
                path.AddArc(rect,StartAngle, SweepAngle);
                canvas.DrawPath(path,paint);
            }

		}

		private void DrawProgressArch(SKCanvas canvas, SKRect rect)
		{

            var paint = new SKPaint
            {
				IsAntialias = true,
				Style = SKPaintStyle.Stroke,                          
				Color = ProgressColor.ToSKColor(),
                StrokeWidth = StrokeWidth,
                PathEffect = SKPathEffect.CreateDash(DashEffect, 0)
            };
            // Progress acts as a fraction of the track: 0.5 gives 270 × 0.5 = 135°, and 1 fills
            // the track completely.
            var arcLength = SweepAngle * Progress;

			using (var path = new SKPath())
			{
				path.AddArc(rect, StartAngle, arcLength);
                canvas.DrawPath(path, paint);
			}

		}

		private void DrawBackgroundCircle(SKCanvas canvas, SKPoint center)
		{
			var paint = new SKPaint
            {
                Style = SKPaintStyle.Fill,
				Color = CircleBackgroundColor.ToSKColor()
            };

            // Radius 75 stays inside the arcs: at the default stroke width of 10 their inner edge
            // lies at 90 − 5 = 85.
            canvas.DrawCircle(center, 75.0f, paint);

		}

        private void DrawProgressLabel(SKCanvas canvas)
        {

            var labelPaint = new SKPaint()
            {
                IsAntialias = true,
                Color = ProgressLabelColor.ToSKColor(),

            };

			var titleLabelPaint = new SKPaint()
			{
				IsAntialias = true,
                Color = TitleLabelColor.ToSKColor(),

            };

            SKRect bounds = SKRect.Empty;
            SKRect titleBounds = SKRect.Empty;

			var textStr = ProgressLabel;

            var  width = labelPaint.MeasureText(textStr);

            // Sets the size before measuring, so the bounds match the text as it is drawn.
            labelPaint.TextSize = ProgressFontSize;
            labelPaint.MeasureText(textStr, ref bounds);
            // Bounds are relative to the text origin on the baseline, so negating their midpoint
            // centres the text on (0,0) both horizontally and vertically.
            var xtext = -1 * bounds.MidX;
            var ytext = -1 * bounds.MidY;

            canvas.DrawText(textStr, xtext, ytext, labelPaint);


            var titleTextString = TitleLabel;
            var titleLabelWidth = titleLabelPaint.MeasureText(titleTextString);
            titleLabelPaint.TextSize = 12.0f;
            titleLabelPaint.MeasureText(titleTextString,ref titleBounds);
             xtext = -1 * titleBounds.MidX;
            // Text bounds lie mostly above the baseline, so MidY is negative and −10 × MidY places
            // the title below centre; if MidY were −4, the baseline would land at y = 40.
            ytext = -10 * titleBounds.MidY;

            canvas.DrawText(titleTextString, xtext, ytext, titleLabelPaint);



        }

	}
}

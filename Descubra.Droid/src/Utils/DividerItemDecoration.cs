/*
 * GetItemOffsets leaves _height pixels of space below every row. OnDraw then fills exactly that
 * gap under each visible child, from the left edge of the list to its full width.
 */
using Android.Content;
using Android.Graphics;
using Android.Support.V7.Widget;
using Android.Views;

namespace Descubra.Droid.Utils
{
    /// <summary>
    /// Draws a 1 dp light grey line under each row of a vertical list.
    /// </summary>
    public class DividerItemDecoration : RecyclerView.ItemDecoration
    {
        private int _height;
        private Paint _paint = new Paint { Color = Color.LightGray };

        public DividerItemDecoration(Context context)
        {
            // Converts 1 dp to pixels, rounded to the nearest whole pixel. For example, density
            // 2.75 gives (int)3.25 = 3 px, and density 0.75 gives 1 px.
            _height = (int)(context.Resources.DisplayMetrics.Density + 0.5f);
        }

        public override void GetItemOffsets(Rect outRect, View view, RecyclerView parent, RecyclerView.State state)
        {
            outRect.Set(0, 0, 0, _height);
        }

        public override void OnDraw(Canvas c, RecyclerView parent, RecyclerView.State state)
        {
            // Only rows currently attached as children get a line; rows scrolled off screen are
            // not children.
            for (var i = 0; i < parent.ChildCount; i++)
            {
                var child = parent.GetChildAt(i);
                c.DrawRect(0, child.Bottom, parent.Width, child.Bottom + _height, _paint);
            }
        }
    }
}

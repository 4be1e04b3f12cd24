using Android.Graphics;
using Android.Support.V7.Widget;
using Android.Views;

namespace Descubra.Droid.Utils
{
    /// <summary>
    /// Even gaps between the cells of a grid of spanCount columns, in pixels; includeEdge also puts
    /// the gap around the grid's outer edges.
    /// </summary>
    public class SpacesItemDecoration : RecyclerView.ItemDecoration
    {
        private int _spanCount;
        private int _spacing;
        private bool _includeEdge;

        public SpacesItemDecoration(int spanCount, int spacing, bool includeEdge)
        {
            _spanCount = spanCount;
            _spacing = spacing;
            _includeEdge = includeEdge;
        }

        /// <summary>
        /// Each column gives up the same share of the gaps, so the cells stay the same width.
        /// </summary>
        public override void GetItemOffsets(Rect outRect, View view, RecyclerView parent, RecyclerView.State state)
        {
            var position = parent.GetChildAdapterPosition(view);
            var column = position % _spanCount;

            if (_includeEdge)
            {
                outRect.Set(_spacing - column * _spacing / _spanCount, position < _spanCount ? _spacing : 0, (column + 1) * _spacing / _spanCount, _spacing);
            }
            else
            {
                outRect.Set(column * _spacing / _spanCount, position >= _spanCount ? _spacing : 0, _spacing - (column + 1) * _spacing / _spanCount, 0);
            }
        }
    }
}

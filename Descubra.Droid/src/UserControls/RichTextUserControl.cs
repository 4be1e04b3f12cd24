/*
 * Builds the views for a rich-text document and appends them, in node order, to the given view
 * group. Title and Paragraph nodes add one view per child: a styled, selectable TextView for text,
 * an ImageView for images, or a JavaScript-enabled video web view for embedded content. Every
 * top-level node, whatever its type, is followed by a spacer line. Embedded views are registered
 * in ScreenManager.WebViews and switch the current activity between fullscreen landscape and
 * normal portrait when the video toggles fullscreen. Any exception ends the build, leaving views
 * already added in place, and is written to the console.
 */
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Views;
using Android.Webkit;
using Android.Widget;
using Descubra.Core;
using Descubra.Core.Managers;
using Descubra.Data.Domain;
using Descubra.Droid.Utils;
using Newtonsoft.Json.Linq;
using Square.Picasso;
using System;
using System.Collections.Generic;

namespace Descubra.Droid.UserControls
{
    class RichTextUserControl
    {
        public static void Init(List<RichTextNode> richTextNodes, Context context, ViewGroup viewGroup, Color color, float textSize, View nonVideoLayout = null, ViewGroup videoLayout = null)
        {
            // Density turns dp into pixels, and the int cast truncates toward zero after the 0.5
            // is added. At density 2.625, 20 dp gives 52.5 + 0.5 = 53, and -10 dp gives -26.25 +
            // 0.5 = -25.75, then -25.
            var scale = context.Resources.DisplayMetrics.Density;
            try
            {    
                // The leading spacer is skipped only when the first node's first child is an
                // image. An empty list throws on the index and the catch below ends the build with
                // nothing added; a null list gets the spacer and then throws at the loop.
                if (richTextNodes == null || richTextNodes[0].Children == null || richTextNodes[0].Children.Count <= 0 || richTextNodes[0].Children[0].NodeType != RichTextNodeType.Image)
                {
                    TextView tvCabecalho = new TextView(context);
                    tvCabecalho.Text = "\r\n";
                    tvCabecalho.SetPadding(0, (int)(-10 * scale + 0.5f), 0, (int)(-10 * scale + 0.5f));
                    viewGroup.AddView(tvCabecalho);
                }

                foreach (RichTextNode richTextNode in richTextNodes)
                {
                    if (richTextNode.NodeType == RichTextNodeType.Title || richTextNode.NodeType == RichTextNodeType.Paragraph)
                    {
                        foreach (RichTextNode richTextNodeInner in richTextNode.Children)
                        {
                            TextView text = new TextView(context);
                            text.SetTextIsSelectable(true);
                            // Adds 5 pixels between lines, with the multiplier left at 1.
                            text.SetLineSpacing(5, 1);
                            text.SetPadding((int)(20 * scale + 0.5f), 0, (int)(20 * scale + 0.5f), 0);
                            text.TextSize = textSize;
                            text.SetTextColor(color);
                            text.Typeface = AndroidUtils.GetHelvetica(Android.App.Application.Context);

                            if (richTextNodeInner.NodeType == RichTextNodeType.Text)
                            {
                                text.Text = richTextNodeInner.Value as string;
                                // Text children of a Title node are set bold; paragraph text keeps
                                // the regular style.
                                if (richTextNode.NodeType == RichTextNodeType.Title)
                                {
                                    text.SetTypeface(null, TypefaceStyle.Bold);
                                }

                                if (text.Parent == null)
                                {
                                    viewGroup.AddView(text);
                                }
                            }
                            else if (richTextNodeInner.NodeType == RichTextNodeType.Image)
                            {
                                ImageView imageView = new ImageView(context);
                                imageView.LayoutParameters = new LinearLayout.LayoutParams(LinearLayout.LayoutParams.MatchParent, LinearLayout.LayoutParams.WrapContent);
                                imageView.Visibility = ViewStates.Visible;
                                imageView.SetAdjustViewBounds(true);
                                string url = "";
                                // The image address is the Source field of a JSON object, taken
                                // from the first child's value when the node has children and from
                                // the node's own value otherwise.
                                if (richTextNodeInner.Children != null)
                                {
                                    url = (richTextNodeInner.Children[0].Value as JObject)["Source"].ToString();
                                }
                                else
                                {
                                    url = (richTextNodeInner.Value as JObject)["Source"].ToString();
                                }
                                var completePath = url;
                                // Offline mode loads the locally downloaded copy under the
                                // personal folder; online, Picasso fetches the address
                                // ImageHelper.TryToThumbUrl returns for it.
                                if (OfflineManager.Instance.OfflineMode)
                                {
                                    completePath = Environment.GetFolderPath(Environment.SpecialFolder.Personal) + "/" + OfflineManager.Instance.GetPathToFileDownloaded(url);
                                    imageView.SetImageURI(Android.Net.Uri.Parse(completePath));
                                }
                                else
                                {
                                    Picasso.With(Android.App.Application.Context).Load(ImageHelper.TryToThumbUrl(completePath)).Into(imageView);
                                }
                                if (imageView.Parent == null)
                                {
                                    viewGroup.AddView(imageView);
                                }
                            }
                            else if (richTextNodeInner.NodeType == RichTextNodeType.Embedded)
                            {
                                View rootWebView = ((LayoutInflater)context.GetSystemService(Context.LayoutInflaterService)).Inflate(Resource.Layout.UserControl_VideoEnabledWebView, null);
                                var webChromeClient = new VideoEnabledWebChromeClient(nonVideoLayout, videoLayout, rootWebView);
                                // The handler reads ScreenManager's current fragment each time it
                                // fires, not when it is attached, so it acts on whichever screen
                                // is showing when the video changes mode.
                                webChromeClient.ToggledFullscreen += isFullscreen =>
                                {
                                    if (isFullscreen)
                                    {
                                        Managers.ScreenManager.Instance.CurrentFragment.Activity.Window.AddFlags(WindowManagerFlags.Fullscreen);
                                        Managers.ScreenManager.Instance.CurrentFragment.Activity.Window.ClearFlags(WindowManagerFlags.ForceNotFullscreen);
                                        (Managers.ScreenManager.Instance.CurrentFragment.Activity as Android.Support.V7.App.AppCompatActivity).SupportActionBar.Hide();
                                        Managers.ScreenManager.Instance.CurrentFragment.Activity.RequestedOrientation = Android.Content.PM.ScreenOrientation.Landscape;
                                    }
                                    else
                                    {
                                        Managers.ScreenManager.Instance.CurrentFragment.Activity.Window.AddFlags(WindowManagerFlags.ForceNotFullscreen);
                                        Managers.ScreenManager.Instance.CurrentFragment.Activity.Window.ClearFlags(WindowManagerFlags.Fullscreen);
                                        (Managers.ScreenManager.Instance.CurrentFragment.Activity as Android.Support.V7.App.AppCompatActivity).SupportActionBar.Show();
                                        Managers.ScreenManager.Instance.CurrentFragment.Activity.RequestedOrientation = Android.Content.PM.ScreenOrientation.Portrait;
                                    }
                                };

                                VideoEnabledWebView vewv = new VideoEnabledWebView(context);
                                // Registered with ScreenManager, so the web views built for a
                                // screen can be reached outside this method.
                                Managers.ScreenManager.Instance.WebViews.Add(vewv);
                                vewv.Settings.JavaScriptEnabled = true;
                                vewv.SetWebChromeClient(webChromeClient);
                                vewv.SetPadding(0, 0, 0, 0);
                                int videoHeightDp = 200;
                                var density = context.Resources.DisplayMetrics.Density;
                                // The 200 dp height is converted to pixels; at density 2.625 it is
                                // 525.
                                int CALCULATEDPIXELS = (int)(videoHeightDp * density);
                                vewv.LayoutParameters = new LinearLayout.LayoutParams(LinearLayout.LayoutParams.MatchParent, CALCULATEDPIXELS);
                                vewv.Visibility = ViewStates.Visible;
                                // The node value is converted to a string and showinfo=0 is
                                // appended to it as a query.
                                vewv.LoadUrl(richTextNodeInner.Value + "?showinfo=0");
                                if (vewv.Parent == null)
                                {
                                    viewGroup.AddView(vewv);
                                }
                            }
                        }
                    }

                    // This spacer follows every top-level node, including node types that add no
                    // other views.
                    TextView tvNewLine = new TextView(context);
                    tvNewLine.Text = "\r\n";
                    tvNewLine.SetPadding(0, (int)(-10 * scale + 0.5f), 0, (int)(-10 * scale + 0.5f));
                    viewGroup.AddView(tvNewLine);
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
        }
    }
}

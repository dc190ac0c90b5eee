/*
 * Shows a list of Instagram profile responses as RecyclerView rows, each with a downsampled
 * profile picture, private and verified badges, the username and the full name. OnCreateViewHolder
 * inflates a row and passes the adapter's OnClick and OnLongClick to the holder. The holder
 * attaches them to the row's Click and LongClick, so a tap raises ItemClick or ItemLongClick with
 * the row view and its position.
 */
using Android.Content;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using FastestInstaDp.Model;
using FFImageLoading;
using System;
using System.Collections.Generic;

namespace FastestInstaDp
{
    class CardAdapter : RecyclerView.Adapter
    {
        public event EventHandler<CardAdapterClickEventArgs> ItemClick;
        public event EventHandler<CardAdapterClickEventArgs> ItemLongClick;
        /// <summary>
        /// Kept as passed in. ItemCount and binding both read this list, so its order sets the row
        /// positions.
        /// </summary>
        List<InstagramResponse> lstResponse;

        public CardAdapter(List<InstagramResponse> lstResponse)
        {
            this.lstResponse = lstResponse;
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            // Passing parent with attachToRoot false lets the row take its layout params from the
            // parent without being added to it, because RecyclerView adds the row itself.
            View itemView = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.search_view_holder, parent, false);

            CardAdapterViewHolder vh = new CardAdapterViewHolder(itemView, OnClick, OnLongClick);
            return vh;
        }

       
        public override void OnBindViewHolder(RecyclerView.ViewHolder viewHolder, int position)
        {
            var holder = viewHolder as CardAdapterViewHolder;
            // Any exception while binding, such as a null graphql or User, is swallowed and the
            // row is left blank, so a reused row does not show the earlier account.
            try
            {
                var imgURL = lstResponse[position].graphql.User.profile_pic_url;

                // The image loads asynchronously, so binding goes on while the picture is fetched.
                GetImages(imgURL, holder.Thumb);

                // Both badges are set in every bind, not only when shown, because a recycled row
                // may still show a badge from another account.
                if (lstResponse[position].graphql.User.is_private)
                {
                    holder.PrivateAcc.Visibility = ViewStates.Visible;
                }
                else
                {
                    holder.PrivateAcc.Visibility = ViewStates.Gone;
                }

                if (lstResponse[position].graphql.User.is_verified)
                {
                    holder.VarifiedAcc.Visibility = ViewStates.Visible;
                }
                else
                {
                    holder.VarifiedAcc.Visibility = ViewStates.Gone;
                }

                holder.Username.Text = lstResponse[position].graphql.User.username;

                holder.Fullname.Text = lstResponse[position].graphql.User.full_name;
            }
            catch (Exception)
            {
                holder.Thumb.SetImageDrawable(null);
                holder.PrivateAcc.Visibility = ViewStates.Gone;
                holder.VarifiedAcc.Visibility = ViewStates.Gone;
                holder.Username.Text = "";
                holder.Fullname.Text = "";
            }
        }

        public void GetImages(string imgUrl, ImageView imgView)
        {
            // Retries a failed load up to three times with a 300 ms delay and decodes the image at
            // about 100 by 100 pixels to keep memory use low.
            ImageService.Instance.LoadUrl(imgUrl)
                .Retry(3, 300)
                .DownSample(100, 100)
                .Into(imgView);
        }

        public override int ItemCount => lstResponse.Count;

        /// <summary>
        /// With no subscriber the null-conditional call does nothing, so the click is dropped.
        /// </summary>
        void OnClick(CardAdapterClickEventArgs args) => ItemClick?.Invoke(this, args);

        void OnLongClick(CardAdapterClickEventArgs args) => ItemLongClick?.Invoke(this, args);
    }

    public class CardAdapterViewHolder : RecyclerView.ViewHolder
    {
        public ImageView Thumb { get; set; }
        public ImageView PrivateAcc { get; set; }
        public ImageView VarifiedAcc { get; set; }
        public TextView Username { get; set; }
        public TextView Fullname { get; set; }

        public CardAdapterViewHolder(View itemView, Action<CardAdapterClickEventArgs> clickListener, Action<CardAdapterClickEventArgs> longClickListener) : base(itemView)
        {

            Thumb = itemView.FindViewById<ImageView>(Resource.Id.imgSearchListProfile);

            PrivateAcc = itemView.FindViewById<ImageView>(Resource.Id.imgSearchListPrivateAcc);

            VarifiedAcc = itemView.FindViewById<ImageView>(Resource.Id.imgSearchListVarified);

            Username = itemView.FindViewById<TextView>(Resource.Id.tvSearchListAcc);

            Fullname = itemView.FindViewById<TextView>(Resource.Id.tvSearchListName);

            // AdapterPosition is read when the click happens, not when the holder is built, so it
            // follows the holder as it is rebound to other rows.
            itemView.Click += (sender, e) => clickListener(new CardAdapterClickEventArgs { View = itemView, Position = AdapterPosition });

            itemView.LongClick += (sender, e) => longClickListener(new CardAdapterClickEventArgs { View = itemView, Position = AdapterPosition });

        }
    }

    /// <summary>
    /// The row view and its adapter position at the time of the click.
    /// </summary>
    public class CardAdapterClickEventArgs : EventArgs
    {
        public View View { get; set; }
        public int Position { get; set; }
    }
}

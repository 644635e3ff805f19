/*
 * Full-width bar that centres one white label showing the current farm as "CHR number - name",
 * filled once in the constructor.
 */
using Android.Content;
using Android.Graphics;
using Android.Util;
using Android.Views;
using Android.Widget;
using NordeRex.Android.Helpers;
using NordeRex.Core.Shared.DAL;
using NordeRex.Core.Shared.DAL.Model;
using NordeRex.Core.Shared.Language;

namespace NordeRex.Android.Controls
{
	public sealed class FLCurrentFarmBar : LinearLayout
	{
		TextView _farmNameTextView;

		public FLCurrentFarmBar (Context context) : this (context, null)
		{ }

		public FLCurrentFarmBar (Context context, IAttributeSet attrs) : base (context, attrs)
		{
			_farmNameTextView = new TextView(context);
			_farmNameTextView.SetTextColor(Color.White);

			LinearLayout.LayoutParams layoutParameters = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent);
			layoutParameters.Gravity = GravityFlags.Center;
			_farmNameTextView.LayoutParameters = layoutParameters;

			UpdateFarmName();

			LayoutParameters = new ViewGroup.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);
			SetGravity(GravityFlags.Center);
			AddView(_farmNameTextView);
		}

		/// <summary>
		/// Public so the label can be refreshed after construction; when Farm.GetCurrentFarm
		/// returns null the previous text is kept, so the label stays empty if no farm existed at
		/// construction.
		/// </summary>
		public void UpdateFarmName()
		{
			if (_farmNameTextView != null)
			{
				var farm = Farm.GetCurrentFarm();
				if (farm != null)
				{
					_farmNameTextView.Text = string.Format("{0} - {1}", farm.CHRNumber, farm.Name);
				}
			}
		}
	}
}

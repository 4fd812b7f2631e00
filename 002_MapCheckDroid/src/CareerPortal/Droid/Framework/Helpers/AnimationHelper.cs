/*
 * Extension methods that play the fade-in and fade-out animation resources on a view, with
 * optional overloads that run a caller-supplied callback when the animation ends.
 */
using System;
using Android.App;
using Android.Views;
using Android.Views.Animations;
using MapCheck.Droid;

namespace CareerPortal.Droid.Framework.Helpers {
	public static class AnimationHelper {
		public static void AnimationStart(this View view, Animation animation) {
			view.StartAnimation(animation);
		}

		public static void AnimateFadeIn(this View view, Activity context, Action<object, Animation.AnimationEndEventArgs> action) {
			var animation = AnimationUtils.LoadAnimation(context, Resource.Animation.fade_in);
			// FillAfter keeps the view at the animation's final state afterwards, so a faded-out
			// view stays transparent instead of snapping back.
			animation.FillAfter = true;
			view.StartAnimation(animation);

			// Once StartAnimation has run, view.Animation is the animation just started, so the
			// callback is attached to it.
			view.Animation.AnimationEnd += (s, e) => {
				action(s, e);
			};
		}

		public static void AnimateFadeIn(this View view, Activity context) {
			var animation = AnimationUtils.LoadAnimation(context, Resource.Animation.fade_in);
			animation.FillAfter = true;
			view.StartAnimation(animation);
		}

		public static void AnimateFadeOut(this View view, Activity context, Action<object, Animation.AnimationEndEventArgs> action) {
			var animation = AnimationUtils.LoadAnimation(context, Resource.Animation.fade_out);
			animation.FillAfter = true;
			view.StartAnimation(animation);

			view.Animation.AnimationEnd += (s, e) => {
				action(s, e);
			};
		}

		public static void AnimateFadeOut(this View view, Activity context) {
			var animation = AnimationUtils.LoadAnimation(context, Resource.Animation.fade_out);
			animation.FillAfter = true;
			view.StartAnimation(animation);
		}
	}
}

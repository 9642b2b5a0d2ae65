/*
 * Names image files as constants so that views refer to icons through one place, grouped into
 * general, row and toolbar sets. The same file also adds two extension methods on the non-generic
 * IEnumerable that count items and find an item's position by walking the sequence. Entries
 * declared const are fixed. Those declared static string can be reassigned at runtime by any code,
 * which changes the name every later reader sees.
 */
namespace Sharelink.Data.Abstractions
{
   public static class Icons
	{
        public const string UnifiedThumbnailBlackImage = "video_sm_black.jpg";

        /// <summary>
        /// Static rather than const, so its value can be replaced at runtime.
        /// </summary>
        public static string TransparentPlaceholder = "icn_transparent_image.png";

		/// <summary>
		/// Mixes const and static members; ModalDisconnect and Disconnect name the same file.
		/// </summary>
		public static class Row
		{
			public const string ShareScreenIcon = "icn_home_mirror.png";
			public const string ShareCameraIcon = "icn_home_camera.png";
			public const string ShareFileIcon = "icn_home_image_or_video.png";
			public const string ShareWebSiteIcon = "icn_home_web.png";
			public const string ShareHdmi = "icn_home_hdmi.png";
            public const string ShareCircleOnButton = "share_circle.png";
            public const string ShareCircleOnTab = "share_global_count.png";
            public const string ShareWebsiteHomeButton = "icn_share_website_home.png";
            public const string ShareWebsiteForwardButton = "icn_share_website_forward.png";
            public const string ShareWebsiteBackwardButton = "icn_share_website_backward.png";
            public const string TabShare = "icn_tab_share.png";
            public const string TabView = "icn_tab_view.png";
            public const string TabEnd = "icn_tab_end.png";
            public const string TabManage = "icn_tab_moderate.png";
            public const string ModalDisconnect = "icn_modal_disconnect.png";
            public const string ModeratorProfile = "icn_moderator_profile.png";
            public const string ParticipantProfile = "icn_participant_profile.png";
            public const string RememberMeChecked = "icn_checkbox_checked.png";
            public const string RememberMeUnChecked = "icn_checkbox_unchecked.png";
            public const string PendingParticipant = "pending_participants.png";
            public const string ConnectedParticipant = "connected_participants.png";
            public const string ManageContent = "manage_content.png";
            public static string CC_ReachableNoParticipants = "icn_cc_zero_participants.png";
            public static string CC_ReachableHasParticipants = "icn_cc_has_participants.png";
            public static string CC_ReachablePasswordProtected = "icn_cc_zero_participants_gray.png";
            public static string CC_OrangeProfileUser = "icn_orangeProfileUser.png";
            public static string CC_OrangeBadge = "icn_orangeBadge.png";
            public static string LoginSettings = "icn_login_settings.png";
            public static string About = "icn_modal_about.png";
            public static string DisplayPower = "icn_display_power.png";
            public static string ModerateModeIcon = "icn_modal_moderator_nofill.png";
            public static string EditProfileIcon = "icn_modal_userStroke.png";
            public static string WebShareIcon = "share_0062CC.png";
            public static string Disconnect = "icn_modal_disconnect.png";
            public static string Walkthrough = "icn_walkthrough.png";
            public static string Filter_AllTab = "icn_tab_all.png";
			public static string Filter_ManualTab = "icn_tab_manual.png";
            public static string Filter_FavTab = "icn_tab_fav.png";
			public static string DiscoveryMethodManual = "icn_manual_disco_row.png";
			public static string DiscoveryMethodAuto = "icn_auto_disco_row.png";
			public static string DiscoveryMethodManual_Blue = "icn_manualAdd.png";
			public static string DiscoveryMethodAuto_Blue = "icn_autoAdd.png";
			public static string FavoriteDevice = "icn_fav_row.png";
			public static string DefaultDevice = "icn_default_row.png";
			public static string RemoveFromList = "icn_modal_trashFill.png";
            public static string DefaultNoImage = "no_image.png";
        }

        /// <summary>
        /// The two sort entries give one image per direction.
        /// </summary>
        public static class Toolbar
        {
            public const string Ellipsis = "icn_tab_ellipsis.png";
            public const string Search = "icn_toolbar_search.png";
            public const string CancelSearch = "icn_search_cancel.png";
            public const string Add = "icn_toolbar_add.png";
            public const string Profile = "icn_toolbar_profile.png";

            public const string SortAscending = "icn_toolbar_sort.png";
            public const string SortDescending = "icn_toolbar_sort_desc.png";
        }
	}

	/// <summary>
	/// Works on any IEnumerable, including non-generic ones, through a plain foreach.
	/// </summary>
	public static class EnumerableExtensions
	{
		/// <summary>
		/// Walks the whole sequence on every call, so cost grows with its length; an empty sequence
		/// gives 0. A sequence that can only be enumerated once is used up by this call.
		/// </summary>
		public static int Count(this System.Collections.IEnumerable source)
		{
			int c = 0;
			foreach (var item in source)
				c++;
			return c;
		}

        /// <summary>
        /// Returns the zero-based position of the first item equal to selectedItem, or -1 when none
        /// match or the sequence is empty; for example, finding "b" in ["a","b","b"] returns 1.
        /// </summary>
        public static int IndexOf(this System.Collections.IEnumerable source, object selectedItem)
        {
			int index = 0;
			foreach (var item in source)
			{
				// Calls Equals on the element, so the element's type decides what counts as equal.
				if (item.Equals(selectedItem))
				{
					return index;
				}

				index++;
			}
			return -1;
		}
	}
}

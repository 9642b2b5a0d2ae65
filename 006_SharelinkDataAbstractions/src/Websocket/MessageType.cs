namespace Sharelink.Data.Abstractions.Websocket
{
    /// <summary>
    /// Message kinds exchanged with the room device over the web socket. Member names are written
    /// in the casing the enum uses, including the misspelt ones, so renaming a member changes the
    /// text that name produces.
    /// </summary>
    public enum MessageType
    {
        /// <summary>
        /// First member, so it is the default value of an unset MessageType.
        /// </summary>
        None,
        ping,
        register,
        max_count,
        /// <summary>
        /// Spelled as it stands; a correction would change the name this member produces.
        /// </summary>
        register_faild,
        join,
        mac_address,
        gateway,
        subnet_mask,
        sdp_offer,
        ice_candidate,
        sdp_answer,
        location,
        name,
        temp,
        user_name,
        model,
        description,
        deleted_by_system_bye,
        deleted_by_moderator_bye,
        disconnect,
        upload_file,
        mkdir,
        uf_upload_path,
        delete_file,
        write_file,
        read_file,
        bootloaders,
        file_extensions,
        list_files,
        requested_sid,
        play_stream,
        unified_thumbnail_update,
        unified_thumbnail_path,
        /// <summary>
        /// Spelled as it stands, like the notification member below; keep both unchanged.
        /// </summary>
        video_thmbnail_update,
        notification_video_thmbnail_update,
        play_hdmi,
        stop_hdmi,
        get_hdmi,
        play_full_screen_hdmi,
        stop_full_screen_hdmi,
        set_current_mode_to_moderator,
        connection_detail,
        connection_changed,
        stream_changed,
        audio_port_changed,
        video_port_changed,
        access_mode_changed,
        admin_password_changed_notification,
        user_password_changed_notification,
        moderator_password_changed_notification,
        password_changed,
        user_name_changed_notification,
        stream_count,
        session_connections_details,
        session_streams_details,
        session_audio_port_details,
        session_video_port_details,
        full_screen_hdmi_details,
        connection_changed_notification,
        stream_changed_notification,
        audio_port_changed_notification,
        video_port_changed_notification,
        audio_port_mute_notification,
        video_port_mute_notification,
        /// <summary>
        /// Mixed casing is part of this member's name; keep it as written.
        /// </summary>
        coordinate_Changed_Notification,
        connection_approved_notification,
        subscribe_connection_approved,
        participant_connection_approved,
        participant_connection_approved_notification,
        access_mode_changed_notification,
        connection_changed_to_moderator,
        remote_source_notification,
        hdmi_details,
        share_hdmi_enable_changed,
        share_hdmi_enable_notification,
        hdmi_status_changed,
        hdmi_status_notification,
        hdmi_name_changed,
        hdmi_name_notification,
        connection_count,
        confirm_mode,
        global_streams_count,
        local_streams_count,
        unmuted_video_ports_count,
        streams_detail,
        stream_bye,
        available_space,
        stream_player_status_changed,
        read_moderator_password,
        read_participant_password,
        access_mode,
        web_share_auth_mode,
        web_share_disabled
    }
}

namespace Lanterex.Data.Net
{
    /// <summary>
    /// All the supported carial commands represented as an enum type
    /// </summary>
    public enum MessageType
    {
        /// <summary>
        /// Nothing
        /// </summary>
        None,
        /// <summary>
        /// Lost connection 寻ping
        /// </summary>
        ping,
        /// <summary>
        /// Register
        /// </summary>
        register,
        /// <summary>
        /// Reached maximum participant count
        /// </summary>
        max_count,
        /// <summary>
        /// Fail to register
        /// </summary>
        register_faild,
        /// <summary>
        /// Join
        /// </summary>
        join,
        /// <summary>
        /// Mac address
        /// </summary>
        mac_address,
        /// <summary>
        /// Gateway
        /// </summary>
        gateway,
        /// <summary>
        /// subnet mask
        /// </summary>
        subnet_mask,
        /// <summary>
        /// SDP offer
        /// </summary>
        sdp_offer,
        /// <summary>
        /// ICE candidate
        /// </summary>
        ice_candidate,
        /// <summary>
        /// SDP answer
        /// </summary>
        sdp_answer,

        /// <summary>
        /// Location
        /// </summary>
        location,
        /// <summary>
        /// Name of the Lanterex ShareLink Extension
        /// </summary>
        name,
        /// <summary>
        /// The temperature
        /// </summary>
        temp,
        /// <summary>
        /// Username
        /// </summary>
        user_name,
        /// <summary>
        /// Model of the Lanterex ShareLink Extension (Legacy - What's the difference?)
        /// </summary>
        model,
        /// <summary>
        /// Gets the description of Lanterex ShareLink Extension (Legacy - What's the difference between this and model?)
        /// </summary>
        description,

        /// <summary>
        /// Removal of this client by the system, the counterpart of deleted_by_moderator_bye.
        /// </summary>
        deleted_by_system_bye,
        /// <summary>
        /// Kicked out by the moderator
        /// </summary>
        deleted_by_moderator_bye,
        /// <summary>
        /// End the Content Transfer session
        /// </summary>
        disconnect,

        /// <summary>
        /// Basically uploading a media to the device storage
        /// </summary>
        upload_file,
        /// <summary>
        /// Creating a temporary directory in the device
        /// </summary>
        mkdir,
        /// <summary>
        /// To hold the media in upload process (Not sure though)
        /// </summary>
        uf_upload_path,
        /// <summary>
        /// Remove a media in the device storage
        /// </summary>
        delete_file,
        /// <summary>
        /// Holds commands to play/pause/seek functionality through TCP
        /// </summary>
        write_file,
        /// <summary>
        /// Not implemented yet (Not sure though)
        /// </summary>
        read_file,
        /// <summary>
        /// These two have no summary. The names are as they stand.
        /// </summary>
        bootloaders,
        file_extensions,
        /// <summary>
        /// Lists of media in the device storage
        /// </summary>
        list_files,
        /// <summary>
        /// Not implemented yet (Not sure though)
        /// </summary>
        requested_sid,
        /// <summary>
        /// Play a media in the device storage
        /// </summary>
        play_stream,
        /// <summary>
        /// Update thumbnail of unified Play
        /// </summary>
        unified_thumbnail_update,
        /// <summary>
        /// Gets unified thumbnail path of a media being played on the device
        /// </summary>
        unified_thumbnail_path,
        /// <summary>
        /// Update thumbnail of video 
        /// </summary>
        video_thmbnail_update,
        /// <summary>
        /// Notification form of video_thmbnail_update. The spelling is kept as it stands.
        /// </summary>
        notification_video_thmbnail_update,

        /// <summary>
        /// Share a HDMI
        /// </summary>
        play_hdmi,
        /// <summary>
        /// Stop sharing a HDMI
        /// </summary>
        stop_hdmi,
        /// <summary>
        /// Gets HDMI status
        /// </summary>
        get_hdmi,
        /// <summary>
        /// Auto scaling a HDMI (Legacy - what is Auto Scaling?)
        /// </summary>
        play_full_screen_hdmi,
        /// <summary>
        /// Stop auto scaling a HDMI (Legacy - what is Auto Scaling?)
        /// </summary>
        stop_full_screen_hdmi,

        /// <summary>
        /// Request that switches the current mode to moderator.
        /// </summary>
        set_current_mode_to_moderator,

        /// <summary>
        /// Connection details (User for maximum participant count)
        /// </summary>
        connection_detail,
        /// <summary>
        /// New client connection has been detected
        /// </summary>
        connection_changed,
        /// <summary>
        /// Streaming a media at the time connecting to the device (Late connect)
        /// </summary>
        stream_changed,
        /// <summary>
        /// Playing a media at the time connecting to the audio port (Late connect)
        /// </summary>
        audio_port_changed,
        /// <summary>
        /// Sharing a media at the time connecting to the video port (Late connect)
        /// </summary>
        video_port_changed,
        /// <summary>
        /// Report the access mode of the device.
        /// </summary>
        access_mode_changed,
        /// <summary>
        /// '@UAx Admin password has been changed'
        /// </summary>
        admin_password_changed_notification,
        /// <summary>
        /// 'User <x> password has been changed'
        /// </summary>
        user_password_changed_notification,
        /// <summary>
        /// 'User <x> Moderator password has been changed'
        /// </summary>
        moderator_password_changed_notification,
        /// <summary>
        /// Send as a notification when either of password has been changed
        /// </summary>
        password_changed,
        /// <summary>
        /// 'Username changed for User <x>'
        /// </summary>
        user_name_changed_notification,

        /// <summary>
        /// Number of media streams being played
        /// </summary>
        stream_count,
        /// <summary>
        /// Content Transfer session connection details
        /// </summary>
        session_connections_details,
        /// <summary>
        /// File playing details
        /// </summary>
        session_streams_details,
        /// <summary>
        /// Media is being played via Audio US port
        /// </summary>
        session_audio_port_details,
        /// <summary>
        /// Media is being shared via Video DS port
        /// </summary>
        session_video_port_details,
        /// <summary>
        /// HDMI input is being played on the device
        /// </summary>
        full_screen_hdmi_details,

        /// <summary>
        /// 'Session details update: User <x> connection status update.'
        /// </summary>
        connection_changed_notification,
        /// <summary>
        /// 'Pick file list is empty'
        /// </summary>
        stream_changed_notification,
        /// <summary>
        /// 'Pick file list is empty'
        /// </summary>
        audio_port_changed_notification,
        /// <summary>
        /// 'Pick file list is empty'
        /// </summary>
        video_port_changed_notification,
        /// <summary>
        /// 'Mute request Upport 0 Mute ' 
        /// </summary>
        audio_port_mute_notification,
        /// <summary>
        /// 'Mute request Dpport 1 Mute' 
        /// </summary>
        video_port_mute_notification,
        /// <summary>
        /// 'Coordinate Changed, RequestId-5'
        /// </summary>
        coordinate_Changed_Notification,
        /// <summary>
        /// 'Connection approved' (content transfer suite fully responds with Participant)
        /// </summary>
        connection_approved_notification,

        // Subscribe message
        /// <summary>
        /// Used to access the full connection list
        /// </summary>
        subscribe_connection_approved,

        // Host messages

        /// <summary>
        /// 'Connection approved to '+Participant (content transfer suite fully responds with Moderator)
        /// </summary>
        participant_connection_approved,
        /// <summary>
        /// 'Connection approved to '+Participant
        /// </summary>
        participant_connection_approved_notification,
        /// <summary>
        /// Notification form of access_mode_changed.
        /// </summary>
        access_mode_changed_notification,
        /// <summary>
        /// Saying the access mode has been changed to Moderator for the client
        /// </summary>
        connection_changed_to_moderator,

        /// <summary>
        /// Not sure About this and hdmi_details as this is new feature added for content transfer suite to retrieve HDMI details like resolution, source device and connected display details.This was implemented as part of optimization to fetch only the requested HDMI details instead of fetching all.This particular command is now used in place of hdmi_details
        /// </summary>
        remote_source_notification,
        /// <summary>
        /// This message is triggered when any input is selected as content or the Remote source changes to any other HDMI and user tries to fetch the HDMI details.This notification is sent to the LST client  Sample message that has an input type selected as a remote source- Serial0:{"content_type":"local","platform":"SDK","id":"remote_source_notification","location":"MEET302","name":"MEETING302","hid":2,"current_remote_source":"HDMI3","current_dp_source":"NN","dp_resolution":"NN","remote_source_resolution":"4k 0Hz 30bpc","remote_source_mode":"Embedded source"}
        /// Sample message when user does something else like - One user has content so the remote source is still HDMI nad anothe has some document in workspace but does not have content yet to share,he gets an message like - Serial0:{"content_type":"local","platform":"SDK","id":"remote_source_notification","location":"MEET302","name":"MEETING302","hid":2,"current_remote_source":"HDMI3","current_dp_source":"Locked","dp_resolution":"1920x1080 @60Hz| 8bpp, DSC:on,4lanes, PSR:SDP,fastlink:off","remote_source_resolution":"NN","remote_source_mode":"Embedded source"}
        /// This message is notified when if any peer user or any regular share user other than requesting the HDMI details triggers the change
        /// </summary>
        hdmi_details,

        /// <summary>
        /// Request to enable/disable share HDMI for joining participants.
        /// </summary>
        share_hdmi_enable_changed,
        /// <summary>
        /// Response of sharing HDMI notification for joining participants.
        /// </summary>
        share_hdmi_enable_notification,
        /// <summary>
        /// Request to update HDMI port status.
        /// </summary>
        hdmi_status_changed,
        /// <summary>
        /// Response of HDMI port status changed.
        /// </summary>
        hdmi_status_notification,
        /// <summary>
        /// Request to update HDMI port Name.
        /// </summary>
        hdmi_name_changed,
        /// <summary>
        /// Response of HDMI port name changed.
        /// </summary>
        hdmi_name_notification,
        /// <summary>
        /// Get new connection count.
        /// </summary>
        connection_count,
        /// <summary>
        /// Get new confirm mode.
        /// </summary>
        confirm_mode,
        /// <summary>
        /// Get for detail all object streams count.
        /// </summary>
        global_streams_count,
        /// <summary>
        /// Get for detail local object streams count.
        /// </summary>
        local_streams_count,
        /// <summary>
        /// Get unmuted video count.
        /// </summary>
        unmuted_video_ports_count,
        /// <summary>
        /// Get for detail all object streams.
        /// </summary>
        streams_detail,
        /// <summary>
        /// Commands without value properties.
        /// </summary>
        stream_bye,
        /// <summary>
        /// Available space for files.
        /// </summary>
        available_space,

        /// <summary>
        /// Represent current state of streams
        /// </summary>
        stream_player_status_changed,


        /// <summary>
        /// To fetch the device moderator password
        /// </summary>
        read_moderator_password,
        /// <summary>
        /// To fetch the device participant password
        /// </summary>
        read_participant_password,
        /// <summary>
        /// To fetch the device access mode
        /// </summary>
        access_mode
    }
}

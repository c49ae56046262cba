/*
 * Wraps a Google Play Games real-time room for a one-on-one match. It starts matchmaking, receives
 * the room callbacks and turns them into events dispatched under ChangeVsStateEventName and
 * ReceiveRealtimeMsgEventName. Outgoing messages are framed by MakeSendPacket as a 4-byte type, a
 * 4-byte length and the body, and are sent reliably to the single opponent found in
 * OnRoomConnected. Incoming bytes are appended to one shared buffer, and ParsePacket cuts them
 * back into frames with a three-step state machine. In the editor the platform calls are skipped.
 */
using GooglePlayGames;
using GooglePlayGames.BasicApi.Multiplayer;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UniLinq;
using System;
using GooglePlayGames.BasicApi.Nearby;

/// <summary>
/// (Simple) Online VS 모듈 
/// https://developers.google.com/games/services/common/concepts/realtimemultiplayer 
/// </summary>
public class MultiplayModule : SimpleEventDispatcher, RealTimeMultiplayerListener , IDiscoveryListener
{
	/// <summary>
	/// 패킷목록 
	/// </summary>
	public const int PacketOwnProfileImgUrl      = 101 ;
	/// <summary>
	/// Type codes written into the first four bytes of each frame; GetPacketName maps most of them
	/// to log names.
	/// </summary>
	public const int PacketReadyOwn              = 1 ;
	public const int PacketGameStart             = 3 ;
	public const int PacketStartBlockInfo        = 4 ;
	public const int PacketDragTouchpanel        = 5 ;
	public const int PacketNewmakeBlock          = 6 ;
	public const int PacketTimeoutTurn           = 7 ;
	public const int PacketCode8                 = 8 ;
	public const int PacketAddScore              = 10 ;
	public const int PacketApplyFevermode        = 11 ;
	public const int PacketEndFevermode          = 12 ;
	public const int PacketApplyMatchNewblock    = 13 ;
	public const int PacketApplySpecialBlock     = 15 ;
	public const int PacketApplyDisturbBlock     = 16 ;
	public const int PacketApplyUseBlockitem     = 17 ;
	public const int PacketUpdateBlockinfo       = 20 ;
	public const int PacketCrashBlockinfo        = 22 ;
	public const int PacketGameover              = 30 ;
	public const int PacketAddplayTime           = 35 ;
	public const int PacketOtherWinloseInfo      = 40 ;
    public const int PacketCode50 = 50;
    public const int PacketCode51 = 51;
	public const int PacketCode52 = 52;
	public const int PacketCode53 = 53;

    public enum VsState
    {
        Setup, Connected, ConnectFailed, Left, PeersLost, ParticipantLeft
    }

    // the packet numbers above, by the name a sender gives its message
    public enum PacketType
    {
        /// <summary>
        /// Aliases the drag packet code, so (int)PacketType.TouchDirection equals 5.
        /// </summary>
        TouchDirection = PacketDragTouchpanel
    }

    /// <summary>
    /// Event names that listeners subscribe to: the first carries a VsState, the second a
    /// DataResponseEvent holding one parsed frame.
    /// </summary>
    public static string ChangeVsStateEventName = "changeVSStateEvent";
    public static string ReceiveRealtimeMsgEventName = "receiveRealtimeMsg";

    /// <summary>
    /// Last state set by ChangeVSState; Setup repeats while matchmaking progresses, and PeersLost
    /// is set only when fewer than two participants remain connected.
    /// </summary>
    MultiplayModule.VsState m_vsState;

	static MultiplayModule instance;

	/// <summary>
	/// Which part of a frame ParsePacket expects next: the 4-byte type, then the 4-byte length,
	/// then that many bytes of body.
	/// </summary>
	private enum ParseStep
	{
		ReadType,
		ReadLength,
		ReadBody
	}

    /// <summary>
    /// Bytes received but not yet consumed by ParsePacket; it can hold a partial frame across
    /// several messages and is cleared when a room connects.
    /// </summary>
    byte[] m_byteBuff = new byte[0];

	// 신호패킷 or 데이타패킷 
	private int m_packetType;
	// 길이
	private int m_packetLength;
	// state
	private MultiplayModule.ParseStep m_parseStep;

	// m_participant ID =>나를 제외한 유일한 Player ID 
	string m_participantId = null;

    /// <summary>
    /// 게임 진행도
    /// </summary>
    public MultiplayModule.VsState CurrentVsState
    {
        get
        {
            return this.m_vsState;
        }

    }

	public string OpponentId
	{
		get
		{
			return m_participantId;
		}
	}
	/// <summary>
	/// Gets the instance.
	/// </summary>
	/// <returns>The instance.</returns>
	public static MultiplayModule GetInstance()
	{
		// Created on the first call and reused afterwards, so every caller shares the same buffer,
		// parse state and opponent id.
		if (MultiplayModule.instance == null)
		{
			MultiplayModule.instance = new MultiplayModule();
		}
		return MultiplayModule.instance;
	}

	/// <summary>
	///  빠른 매칭요청
	/// </summary>
	public void CreateQuickGame( bool quickAllowAutoMatch)
	{
        // 자동매칭
        Debug.Log("---------------------MultiplayModule>CreateQuickGame");

        try
        {
            if (!Application.isEditor)
            {
                // Asks for exactly one opponent (minimum 1, maximum 1) with variant 0, and the
                // room callbacks arrive on this object. In the editor nothing is requested, so no
                // callback follows.
                PlayGamesPlatform.Instance.RealTime.CreateQuickGame(1, 1, 0, (RealTimeMultiplayerListener)this);
            }
        }
        catch (System.Exception e)
        {

            string msg = "MultiplayModule>CreateQuickGame Exception -----------------------------" + e.Message;
            // Failures are shown in a message box rather than rethrown, so the caller gets no
            // exception.
            MessageBox.GetInstance().ShowMessage(msg, null, null, null, 0f, true, null, true, null, false);

        }
	}

    public void CreateInviteScreen()
    {
        Debug.Log("MultiplayModule>CreateInviteScreen ! ");

        try
        {
            if (!Application.isEditor)
            {
                PlayGamesPlatform.Instance.RealTime.CreateWithInvitationScreen(1,1, 0, this);
            }
        }
        catch (System.Exception e)
        {
            string msg = "MultiplayModule>CreateInviteScreen Exception -----------------------------"+e.ToString();
            MessageBox.GetInstance().ShowMessage(msg, null, null, null, 0f, true, null, true, null, false);

        }
    }
	public void CreateWithInvitationScreen()
	{
			// Same request as CreateInviteScreen but without the try/catch, so a platform
			// exception reaches the caller.
			if(!Application.isEditor)
			{PlayGamesPlatform.Instance.RealTime.CreateWithInvitationScreen(1, 1, 0, this);}


	}

	/// <summary>
	/// Changes the state of the vs.
	/// </summary>
	/// <param name="updateType">Update type.</param>
	/// <param name="participant">Participant.</param>
	private void ChangeVSState(VsState updateType  , GooglePlayGames.BasicApi.Multiplayer.Participant participant = null)
	{

		// The state is stored before dispatch so that listeners reading CurrentVsState see the new
		// value.
		m_vsState = updateType;
        Debug.Log("___MultiplayModule>ChangeVSState :" + m_vsState);
        switch (m_vsState)
        {
            // Only ParticipantLeft passes the leaving participant along; every other state sends
            // the state alone.
            case VsState.ParticipantLeft:
                DispatchEvent(new ParticipantTypedEvent(ChangeVsStateEventName, m_vsState, participant));
                break;
            default:
                DispatchEvent(new TypedEvent(ChangeVsStateEventName, m_vsState));
                break;
        }
	}

	/// <summary>
	/// Parses the packet.
	/// </summary>
	/// <param name="isReliable">If set to <c>true</c> is reliable.</param>
	/// <param name="senderId">Sender identifier.</param>
	/// <param name="data">Data.</param>
	private void ParsePacket(bool isReliable, string senderId,byte[] data=null)
	{
		// A call with data appends it; the recursive calls below pass no data, so they only
		// consume what is already buffered.
		if (data != null)
		{
			List<byte> li = new List<byte> (m_byteBuff);
			li.AddRange (data);
			m_byteBuff = li.ToArray ();
		}

		switch (m_parseStep)
		{
			case MultiplayModule.ParseStep.ReadType:
			{

				// Needs at least four bytes; with fewer, the step stays ReadType and the bytes
				// wait for the next message.
				if (m_byteBuff.Length > 3)
				{
					// The four bytes are read in stored order by BitConverter, matching the
					// GetBytes call in MakeSendPacket on a machine with the same byte order.
					byte[] reverseData = Enumerable.ToArray<byte>(Enumerable.Take<byte> (m_byteBuff, 4));
					m_packetType = BitConverter.ToInt32(reverseData,0);
					m_byteBuff = Enumerable.ToArray<byte>(Enumerable.Skip<byte>(m_byteBuff , 4));
					m_parseStep = MultiplayModule.ParseStep.ReadLength;

					// Recursing lets one message finish a whole frame: an 11-byte message with
					// type 5 and length 3 passes through type, length and body in a single
					// OnRealTimeMessageReceived call.
					this.ParsePacket (isReliable, senderId);
				}
			}break;
			case MultiplayModule.ParseStep.ReadLength:
			{

				// If a frame is split after 6 bytes, the type is read and the 2 leftover bytes
				// wait here. The next 5 bytes make 7, which is enough to read the length and go on
				// to the body.
				if (m_byteBuff.Length > 3)
				{
					byte[] reverseData = Enumerable.ToArray<byte>(Enumerable.Take<byte> (m_byteBuff, 4));
					m_packetLength = BitConverter.ToInt32(reverseData,0);
					m_byteBuff = Enumerable.ToArray<byte>(Enumerable.Skip<byte>(m_byteBuff, 4));
					m_parseStep = MultiplayModule.ParseStep.ReadBody;

					this.ParsePacket (isReliable, senderId);
				}
			}break;
			case MultiplayModule.ParseStep.ReadBody:
			{
				// A length of 0 dispatches an empty body at once.
				if (m_byteBuff.Length >= m_packetLength)
				{
			
					byte[] pdata = Enumerable.ToArray<byte>(Enumerable.Take<byte> (m_byteBuff, m_packetLength));

					DispatchEvent(new DataResponseEvent
					              (ReceiveRealtimeMsgEventName, isReliable, senderId, m_packetType, pdata));
					// Bytes past this body stay buffered; this step does not recurse, so a
					// following frame in the same message is parsed when the next message arrives.
					m_byteBuff = Enumerable.ToArray<byte>(Enumerable.Skip<byte>(m_byteBuff, m_packetLength));
					m_parseStep = MultiplayModule.ParseStep.ReadType;

				}

			}break;
		
		
		}
	}

	/// <summary>
	/// 패킷생성 
	/// </summary>
	/// <returns>The send packet.</returns>
	/// <param name="_packetType">P packet type.</param>
	/// <param name="_data">P data.</param>
	public byte[] MakeSendPacket(int _packetType ,byte[] _data)
	{
		// A null body becomes empty, so the frame still carries a length of 0.
		if(_data ==null){_data = new byte[0];}

		int length = 	_data.Length ;

		List<byte> li = new List<byte>();


		// The layout is 4 bytes of type, 4 bytes of body length, then the body. For type 5 with a
		// 3-byte body the result is 11 bytes, with 3 in bytes 4 to 7.
		li.AddRange(BitConverter.GetBytes(_packetType));

		li.AddRange(BitConverter.GetBytes(length )) ;

		if (length > 0)
		{
			li.AddRange(_data) ;

		}


		return li.ToArray();


	}

	/// <summary>
	/// 방을 떠남
	/// </summary>
	public void LeaveRoom()
	{
		// In the editor there is no room, so the left callback is raised directly and listeners
		// still receive the Left state.
		if(!Application.isEditor)
		{PlayGamesPlatform.Instance.RealTime.LeaveRoom() ;}
		else
		{OnLeftRoom();}
	}
    /// <summary>
    /// Sends the packet to other.
    /// 메세지를 전송합니다. 
    /// </summary>
    /// <param name="_packetType">P packet type.</param>
    /// <param name="_data">P data.</param>
    public void SendPacketToOther (int _packetType , byte[] _data )
	{
        // While JellyGoMode.IsStageActive is true, the body is dropped and only the type with a
        // length of 0 is sent.
        if (_data == null || JellyGoMode.IsStageActive)
        {
            _data = new byte[0];
        }

		try
		{
			byte[] packetData =  this.MakeSendPacket (_packetType,_data);

			// Sent reliably to the opponent id that OnRoomConnected sets; before that the id is
			// null.
			PlayGamesPlatform.Instance.RealTime.SendMessage(true, m_participantId, packetData);
		}
		catch (System.Exception e)
		{
			string msg = e.Message;
            Debug.Log("============================ SendPacketToOther exception :" + e.Message);
			MessageBox.GetInstance().ShowMessage("MultiplayModule>SendPacketToOther exception :" + msg, null, null, null, 0f, false, null, true, null, false);

		}

	}
	/// <summary>
	/// 오브젝트를 Byte 로 전환
	/// </summary>
	/// <param name="datas">Datas.</param>
	public byte[] ConvertToByte( object datas)
	{
		// A null object is replaced by an empty Hashtable, so there is always something to
		// serialize.
		if (datas == null) {datas = new System.Collections.Hashtable() ;}

		System.Runtime.Serialization.Formatters.Binary.BinaryFormatter bf =
			new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();

		byte[] results;
		using (System.IO.MemoryStream stream = new System.IO.MemoryStream())
		{
			bf.Serialize(stream, datas);
			results = stream.ToArray();
		}
		return results;

	}
		
	/// <summary>
	/// 로그인 사용자 반환
	/// </summary>
	/// <returns>The self.</returns>
	public GooglePlayGames.BasicApi.Multiplayer.Participant GetSelf()
	{
		return PlayGamesPlatform.Instance.RealTime.GetSelf();
	}

	/// <summary>
	/// 지정된 사용자 반환
	/// </summary>
	/// <returns>The participant.</returns>
	/// <param name="participantId">Participant identifier.</param>
	GooglePlayGames.BasicApi.Multiplayer.Participant GetParticipant(string participantId)
	{
		return PlayGamesPlatform.Instance.RealTime.GetParticipant(participantId);
	}

	/// <summary>
	/// 연결된 모든 라이브 사용자 반환 
	/// </summary>
	/// <returns>The all connected participant.</returns>
	List<GooglePlayGames.BasicApi.Multiplayer.Participant> GetAllConnectedParticipant()
	{
		return PlayGamesPlatform.Instance.RealTime.GetConnectedParticipants();
	}



    /// <summary>
    /// Byte 컨버팅 
    /// 주의!! 엔디언 방식 to byte 
    /// </summary>
    private void EndianConverter(byte[] data)
    {
        // Reverses the whole array in place: {1,2,3,4} becomes {4,3,2,1}.
        int length = data.Length;
        byte[] conv = new byte[length];
        for (int j = 0, idx = length; j < length; j++, idx--)
            conv[j] = data[idx - 1];

        for (int j = 0; j < length; j++)
            data[j] = conv[j];
    }
    private void EndianConverter(byte[] data, int newIndex, int newLength)
    {
        // Reverses newLength bytes starting at newIndex and writes them from index 0: data
        // {9,1,2,3} with newIndex 1 and newLength 3 becomes {3,2,1,3}.
        byte[] conv = new byte[newLength];
        for (int j = 0, idx = newIndex + newLength; j < newLength; j++, idx--)
            conv[j] = data[idx - 1];

        for (int j = 0; j < newLength; j++)
            data[j] = conv[j];
    }


    /// <summary>
    /// 패킷 name을 가져옵니다. 
    /// </summary>
    /// <returns>The packet name.</returns>
    /// <param name="_packetType">Packet type.</param>
    public static String GetPacketName(int _packetType)
    {
        // Codes 8, 50, 51, 52 and 53 have no case and fall to the default, which returns the
        // number as text.
        switch (_packetType)
        {

            case 1:
                {
                    return "I_PACKET_READY_OWN";
                }
            case 3:
                {

                    return "I_PACKET_GAMESTART";

                }
            case 4:
                {

                    return "I_PACKET_START_BLOCK_INFO";

                }
            case 5:
                {
                    return "I_PACKET_DRAG_TOUCHPANEL";
                }
            case 6:
                {

                    return "I_PACKET_NEWMAKE_BLOCK";
                }

            case 7:
                {
                    return "I_PACKET_TIMEOUT_TURN";

                }
            case 10:
                {

                    return "I_PACKET_ADDSCORE";

                }
            case 11:
                {

                    return "I_PACKET_APPLY_FEVERMODE";

                }
            case 12:
                {

                    return "I_PACKET_END_FEVERMODE";

                }
            case 13:
                {

                    return "I_PACKET_APPLY_MATCH_NEWBLOCK";

                }
            case 15:
                {

                    return "I_PACKET_APPLY_SPECIAL_BLOCK";

                }
            case 16:
                {

                    return "I_PACKET_APPLY_DISTURB_BLOCK";

                }
            case 17:
                {

                    return "I_PACKET_APPLY_USE_BLOCKITEM";

                }
            case 20:
                {

                    return "I_PACKET_UPDATE_BLOCKINFO";

                }
            case 22:
                {

                    return "I_PACKET_CRASH_BLOCKINFO";

                }
            case 30:
                {

                    return "I_PACKET_GAMEOVER";

                }
            case 35:
                {

                    return "I_PACKET_ADDPLAY_TIME";

                }
            case 40:
                {

                    return "I_PACKET_OTHER_WINLOSE_INFO";

                }
            case 101:
                {
                    return "I_PACKET_OWN_PROFILEIMG_URL";

                }
			default:
				return _packetType+"";


        }

    }

	/// <summary>
	/// 사용자의 연결상태를 반환한다.
	/// </summary>
	/// <returns>The participnat status.</returns>
	public GooglePlayGames.BasicApi.Multiplayer.Participant.ParticipantStatus GetParticipnatStatus()
	{
		GooglePlayGames.BasicApi.Multiplayer.Participant participant = PlayGamesPlatform.Instance.RealTime.GetSelf();
		// A null self is reported as Unknown rather than dereferenced.
		if (participant == null)
		{
			return GooglePlayGames.BasicApi.Multiplayer.Participant.ParticipantStatus.Unknown;
		}
		return participant.Status;
	}
    /// <summary>
    ///  연결 과정 표시 
    /// </summary>
    public void OnRoomSetupProgress(float percent)
	{
		// The percent is ignored; each progress callback dispatches Setup again.
		ChangeVSState(VsState.Setup);
	}

	/// <summary>
	/// 방 연결
	/// </summary>
	/// <param name="success">If set to <c>true</c> success.</param>
	public void OnRoomConnected(bool success)
	{
		Debug.Log("[[MultiplayModule>OnRoomConnected]] success :"+success);
		if (success)
		{
            // Drops any bytes left over from an earlier room.
            m_byteBuff = new byte[0];

			if(!Application.isEditor)
			{
				string mPlayerId = ( GetSelf() ).ParticipantId;
				List<GooglePlayGames.BasicApi.Multiplayer.Participant> participants = PlayGamesPlatform.Instance.RealTime.GetConnectedParticipants();
				// Keeps the id of the connected participant that is not the local player; if there
				// were several others, the last one in the list would be kept.
				for (int i = 0, size = participants.Count; i < size; i++)
				{
					if (!participants[i].ParticipantId.Equals(mPlayerId))
					{
						m_participantId = participants[i].ParticipantId;
					}
				}
			}

			ChangeVSState(VsState.Connected);
		}
		else
		{
			ChangeVSState(VsState.ConnectFailed);
		}
    }

	/// <summary>
	/// 방을 나감 
	/// </summary>
	public void OnLeftRoom()
	{
		Debug.Log("[[MultiplayModule>OnLeftRoom]]");
		ChangeVSState(VsState.Left);
	}

	/// <summary>
	/// 참가자의 연결 해제 
	/// </summary>
	/// <param name="participant">Participant.</param>

	public void OnParticipantLeft(GooglePlayGames.BasicApi.Multiplayer.Participant participant)
	{
		Debug.Log("[[MultiplayModule>OnParticipantLeft]] participant :" + participant+ "   participant.status :" + GetParticipnatStatus());
		ChangeVSState(VsState.ParticipantLeft , participant);
	}
    public void OnPeersConnected(string[] participantIds)
    {
		Debug.Log("[[MultiplayModule>OnPeersConnected]] participantIds :" + participantIds + "   participant.status :" + GetParticipnatStatus());
    }
    public void OnPeersDisconnected(string[] participantIds)
    {
		Debug.Log("[[MultiplayModule>OnPeersDisconnected]] participantIds :" + string.Join(",", participantIds));
		// Two connected participants means the local player and the opponent; fewer ends the match
		// as PeersLost.
		if (GetAllConnectedParticipant().Count < 2)
		{
			ChangeVSState(VsState.PeersLost);
		}
	}

	/// <summary>
	/// 메세지를 받음 
	/// </summary>
	/// <param name="isReliable">If set to <c>true</c> is reliable.</param>
	/// <param name="senderId">Sender identifier.</param>
	/// <param name="data">Data.</param>
	public void OnRealTimeMessageReceived(bool isReliable, string senderId, byte[] data)
	{
            // Every incoming message goes through the shared buffer, and the sender id and
            // reliability of the message that completes a frame are the ones dispatched with it.
            this.ParsePacket(isReliable, senderId, data);
		
    }

	/// <summary>
	/// quickGame 찾기
	/// </summary>
	/// <param name="discoveredEndpoint">Discovered endpoint.</param>
	public void OnEndpointFound(EndpointDetails discoveredEndpoint)
    {
		// The Nearby discovery callbacks only log.
		Debug.Log("MultiplayModule>OnEndpointFound discoveredEndpoint :"+discoveredEndpoint);
	}

	/// <summary>
	/// Raises the endpoint lost event.
	/// </summary>
	/// <param name="discoveredEndpoint">Lost endpoint identifier.</param>
	public void OnEndpointLost(string discoveredEndpoint)
    {
		Debug.Log("MultiplayModule>OnEndpointLost discoveredEndpoint :" + discoveredEndpoint);

	}
}

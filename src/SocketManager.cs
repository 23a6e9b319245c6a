/*
 * A Unity singleton that keeps one static TCP connection to a device and runs a fixed-layout
 * request and response protocol over it. StartLogIn resolves the host, waits up to 20 seconds for
 * the connect, then sends a login request; the login reply sets dataType, which picks the struct
 * layout for every later reply body. Later requests run on worker threads or timers: a 10-second
 * status poll, one-shot analytic, power-generation, setting, password and day-peak requests, and a
 * keep-alive ping. Each request holds exchangeLock from its send until its reply has been read,
 * and results leave through static callbacks. Release stops the timers, replaces the lock and the
 * connect event, and closes the shared client.
 */
using UnityEngine;
using System;
using System.Net;
using System.Net.Sockets;
using System.Net.NetworkInformation;
using System.Runtime.InteropServices;
using System.Linq;
using System.Collections.Generic;
using System.Threading;

public class SocketManager : MonoBehaviour {
	/// <summary>
	/// Values 1 to 5 match the device type codes that the login reply puts in dataType, and NONE
	/// matches the value 0 that dataType holds before login and after Release.
	/// </summary>
	public enum ISV {
		NONE = 0,
		ISV1 = 1,
		ISV2 = 2,
		ISV3 = 3,
		ISV4 = 4,
		ISV5 = 5
	};
	/// <summary>
	/// Milliseconds that ConnectSocket waits for ConnectCallback to signal connectDone.
	/// </summary>
	private const int TIME_OUT = 20000;

	/// <summary>
	/// Each type code is exposed as an int constant so that it can serve as a case label in the
	/// switches on dataType.
	/// </summary>
	public const int SOLAR_TYPE_5000WS_ISV1 = (int) ISV.ISV1;
	public const int SOLAR_TYPE_12000TL_ISV2 = (int) ISV.ISV2;
	public const int SOLAR_TYPE_12000TL_ISV3 = (int) ISV.ISV3;
	public const int SOLAR_TYPE_3500WS1K_ISV4 = (int) ISV.ISV4;
	public const int SOLAR_TYPE_8000WS1K_ISV5 = (int) ISV.ISV5;

	/// <summary>
	/// Values sent to SocketCallback. A device-side login rejection sends the device's own
	/// error_code instead, so listeners can receive either these codes or a device code.
	/// </summary>
	public const int LOG_IN_SUCCESS = 100;
	public const int LOG_IN_FAIL = 101;

	private static SocketManager instance;
	public static SocketManager Instance {
		get {
			return instance;
		}
	}

	private Thread runThread;
	/// <summary>
	/// Static and shared by every worker, timer and callback thread; Release sets it to null.
	/// </summary>
	private static TcpClient client;
	/// <summary>
	/// Taken from error_code of a successful login reply and reset to 0 by StartLogIn and Release.
	/// It selects the byte count and struct type for each reply body, and with 0 no body is read
	/// for last-status or analytic replies.
	/// </summary>
	public static int dataType;
	 public static int firmwareVersion;

	public static bool isApple;
	/// <summary>
	/// Cleared when status polling starts. It is set when a last-status reply is parsed or a poll
	/// send fails, and StartGetAnalytic waits until it is true.
	/// </summary>
	public static bool canChangeTab;
	/// <summary>
	/// The status poll timer fires every 10000 ms. pingTimer is re-armed by every non-ping send.
	/// </summary>
	private static System.Threading.Timer timer;
	private static System.Threading.Timer pingTimer;

	/// <summary>
	/// Rebuilt for each analytic reply, filled by OnParseAnalyticData and passed to
	/// AnalyticCallback; listPG works the same way for power-generation replies.
	/// </summary>
	private List<object> listData;
	public bool hasAnalytic = false;

	private List<object> listPG;

	/// <summary>
	/// ConnectCallback sets this event and ConnectSocket waits on it; Release closes it and creates
	/// a fresh unsignaled one for the next connect.
	/// </summary>
	private ManualResetEvent connectDone = new ManualResetEvent(false);
	public string currentPassword = string.Empty;

	/// <summary>
	/// The latest worker thread. Starting a new request usually interrupts it first through
	/// KillActiveThread.
	/// </summary>
	private static Thread activeThread;
	// One request and its answer at a time: threads that share the stream would take each
	// other's bytes. Release starts a new one, so a read left blocked on an old socket holds no one.
	private static object exchangeLock = new object();

	/// <summary>
	/// Apart from replies to LogIn, which run on the thread that called StartLogIn, these are
	/// raised on worker, timer or connect-callback threads.
	/// </summary>
	public static Action<int> SocketCallback;
	public static Action<object> GeneralStatusCallback;
	public static Action<List<object>, int> AnalyticCallback;
	public static Action<List<object>, int> PGCallback;
	public static Action<bool, int> ErrorCallback;
	public static Action<Struct._ISV5_day_peak> DayPeakCallback;

	/// <summary>
	/// Receives (true or false, error_code) for replies to setting and password-change requests.
	/// </summary>
	public Action<bool, int> CommandCallback;

	/// <summary>
	/// The newest instance wins. Because the client and timers are static, the destroyed instance's
	/// OnDestroy runs Release on that shared state.
	/// </summary>
	private void Awake() {
		if (instance != null && instance != this) {
			Destroy(instance.gameObject);
		}

		instance = this;
		DontDestroyOnLoad(gameObject);
	}

	private void OnDestroy() {
		Release();
	}

	#region Public Function

	/// <summary>
	/// Log In a specified account
	/// </summary>
	public void StartLogIn(string username, string password, string address, string port) {
		// Cleared so that no reply is parsed with a previous device's layout before the new login
		// reply arrives.
		dataType = 0;

		try {
			// ConnectSocket blocks for up to TIME_OUT, and LogIn then blocks until the login reply
			// header has been read.
			if (ConnectSocket(address, port)) {
				LogIn(username, password);

				this.currentPassword = password;
			}
			else if (client != null) {
				// Callback by connect fail, unless ConnectCallback has released and reported it
				if(SocketCallback != null) { SocketCallback(LOG_IN_FAIL); }

				// A timed-out wait leaves the pending connect open, and Release closes it here.
				Release();
			}
		}
		catch (Exception exc) {
			// DNS failures, a port that int.Parse rejects, and socket errors end up here. They are
			// reported as LOG_IN_FAIL without calling Release.
			Debug.Log(exc.Message);

			if(SocketCallback != null) { SocketCallback(LOG_IN_FAIL); }
		}
	}

	#endregion	// Public Function

	#region Private Function

	private bool ConnectSocket(string address, string port) {
		IPAddress ipAddress;
		// A literal IP is used as given. Otherwise the first DNS address is used, and its address
		// family decides whether the client is IPv4 or IPv6.
		if (!IPAddress.TryParse(address, out ipAddress))
		{
			IPHostEntry ipHostEntry = Dns.GetHostEntry(address);
			ipAddress = ipHostEntry.AddressList[0];
		}

		client = new TcpClient(ipAddress.AddressFamily);
		client.ReceiveBufferSize = 500000;
		client.BeginConnect(ipAddress, int.Parse(port), new AsyncCallback(ConnectCallback), client);

		// Returns false if 20000 ms pass without ConnectCallback setting the event.
		return connectDone.WaitOne(TIME_OUT, true);
	}

	/// <summary>
	/// Send bytes to socket
	/// </summary>
	private bool SendCommand(byte[] bytes) {
		if
		(
			client != null
		)
		{
			try
			{
				// Unread bytes are discarded before writing, so that the next header read starts
				// at this request's reply and not at leftovers.
				if(client.Available > 0) {
					byte[] buffer = new byte[client.Available];
					client.GetStream().Read(buffer, 0, buffer.Length);
				}
			} catch(Exception exc) {
				Debug.Log(exc.ToString());

				if(ErrorCallback != null) { ErrorCallback(true, 0); }
			}

            try {
			    client.GetStream().Write(bytes, 0, bytes.Length);
				// Login and password-change packets are not logged because they carry credentials.
				if(bytes[0] != Define.COMMAND_LOG_IN && bytes[0] != Define.COMMAND_CHANGE_PASSWORD)
					Debug.Log("Send " + Utils.GetArrayString(bytes));
				// Every non-ping send restarts the ping timer, so a ping goes out only after 110 s
				// without other sends.
				if(bytes[0] != Define.COMMAND_PING)
					Ping();

				return true;
            }
			catch(Exception exc) {
				Debug.Log(exc.Message);
				if(ErrorCallback != null) { ErrorCallback(true, 0); }

				return false;
			}
		}	
		else {
			if(ErrorCallback != null) { ErrorCallback(true, 0); }
			return false;
		}
	}
	 
	/// <summary>
	/// Receive response from network
	/// </summary>
	private bool ReceiveResponse() {
		if
		(
			client != null
		)
		{
			// The header size comes from the struct layout. ReadAll returns how many bytes it
			// filled, and a short count is reported through ErrorCallback.
			int packetSize = Marshal.SizeOf(typeof(Struct._message_return_header));
			byte[] packet = new byte[packetSize];

			if(Utils.ReadAll(client.GetStream(), packet) == packet.Length) {
				// The caller still holds exchangeLock here, so the body reads in OnReceiveResponse
				// stay inside the same exchange.
				OnReceiveResponse(packet);
				return true;
			}
			else {
				if(ErrorCallback != null) { ErrorCallback(true, 0); }

				return false;
			}
		}
		else {
			if(ErrorCallback != null) { ErrorCallback(true, 0); }
			return false;
		}
	}

	/// <summary>
	/// Release the socket client.
	/// </summary>
	public void Release() {
		Debug.Log("Release");

		this.currentPassword = string.Empty;

		// The timers are stopped before the client is closed, so no new poll or ping starts during
		// teardown.
		StopGetGeneralStatus();
		StopPing();
		exchangeLock = new object();

		// Close frees the old handle. The fresh event keeps a later ConnectSocket from seeing an
		// earlier signal.
		if(connectDone != null) {
			connectDone.Close();
			connectDone = null;
		}
		connectDone = new ManualResetEvent(false);

		if(runThread != null) {
			runThread.Interrupt();
			runThread = null;
		}

		if(client != null) {
			client.Close();
			client = null;
		}

		dataType = 0;
	}

	/// <summary>
	/// Log in
	/// </summary>
	private void LogIn(string username, string password) {
		// Username goes in str1 and password in str2. LogIn runs on the caller's thread and
		// reports through SocketCallback.
		Struct._message_request_header eventPacket = new Struct._message_request_header();
		eventPacket.msg_id = Define.COMMAND_LOG_IN;
		eventPacket.str1 = username;
		eventPacket.str2 = password;

		lock(exchangeLock)
		if(SendCommand(Utils.GetBytesFromStruct(eventPacket))) {
			// After a header has been read, the reply's outcome is reported by OnReceiveResponse;
			// this method reports only failed sends or header reads.
			if(ReceiveResponse()) {
			}
			else { if(SocketCallback != null) { SocketCallback(LOG_IN_FAIL); } }
		}
		else {
			if(SocketCallback != null) { SocketCallback(LOG_IN_FAIL); }
		}
	}

	/// <summary>
	/// Raises the receive respsponse event.
	/// </summary>
	/// <param name="packet">Packet.</param>
	private void OnReceiveResponse(byte[] packet) {
		// The array is pinned so that PtrToStructure can copy from its address, and the handle is
		// freed straight after the copy.
		GCHandle handle = GCHandle.Alloc(packet, GCHandleType.Pinned);
		Struct._message_return_header read = (Struct._message_return_header) Marshal.PtrToStructure(handle.AddrOfPinnedObject(), 
			typeof(Struct._message_return_header));
		handle.Free();

		Debug.Log(read.msg_status + " " + read.error_code);

		// Only status 17 leads to reading a body. Any other status reads nothing more and goes to
		// the reporting branch below.
		if(read.msg_status == 17) {
			byte[] receiveBytes = new byte[0];

			switch(read.msg_id) {
			case Define.COMMAND_LOG_IN: {
					// The login reply carries the device type in error_code and the firmware
					// version in msg_num.
					dataType = read.error_code;
					 Debug.Log(dataType);

					firmwareVersion = read.msg_num;

					if(SocketCallback != null) { SocketCallback(LOG_IN_SUCCESS); }

				} break;

			case Define.COMMAND_GET_LAST_STATUS: {
					int size = 0;
					switch(dataType) {
					case SOLAR_TYPE_5000WS_ISV1:
						size = Marshal.SizeOf(typeof(Struct._ISV1_data));
						break;
					case SOLAR_TYPE_12000TL_ISV2:
					case SOLAR_TYPE_12000TL_ISV3:
						size = Marshal.SizeOf(typeof(Struct._ISV2_data));
						break;
					case SOLAR_TYPE_3500WS1K_ISV4:
						size = Marshal.SizeOf(typeof(Struct._ISV4_data));
						break;
					case SOLAR_TYPE_8000WS1K_ISV5:
						size = Marshal.SizeOf(typeof(Struct._ISV5_data));
						break;
					}

					// If dataType matches no case, size stays 0 and nothing is read.
					receiveBytes = new byte[size];
					Utils.ReadAll(client.GetStream(), receiveBytes);
					OnParseGeneraStatus(receiveBytes, true);

					// Bytes past the expected body are discarded so that the next exchange begins
					// at a header.
					while(client.Available > 0) {
						client.GetStream().Read(new byte[client.Available], 0, client.Available);
					}

					if(dataType == SOLAR_TYPE_8000WS1K_ISV5) {
						// The day-peak worker waits on exchangeLock, which this thread holds until
						// this exchange returns.
						GetDayPeak();
					}

					// Releases an analytic request that is waiting in StartGetAnalytic.
					canChangeTab = true;

				} break;

			case Define.COMMAND_GET_AVG_STATUS: {
					switch(dataType) {
					case SOLAR_TYPE_5000WS_ISV1:
						receiveBytes = new byte[Marshal.SizeOf(typeof(Struct._ISV1_current_status))];
						break;
					case SOLAR_TYPE_12000TL_ISV2:
					case SOLAR_TYPE_12000TL_ISV3:
						receiveBytes = new byte[Marshal.SizeOf(typeof(Struct._ISV2_current_status))];
						break;
					case SOLAR_TYPE_3500WS1K_ISV4:
						receiveBytes = new byte[Marshal.SizeOf(typeof(Struct._ISV4_current_status))];
						break;
					case SOLAR_TYPE_8000WS1K_ISV5:
						receiveBytes = new byte[Marshal.SizeOf(typeof(Struct._ISV5_current_status))];
						break;
					}

					Utils.ReadAll(client.GetStream(), receiveBytes);
					// Passing false means this body is only logged and marshaled, and no callback
					// fires.
					OnParseGeneraStatus(receiveBytes, false);

					while(client.Available > 0) {
						client.GetStream().Read(new byte[client.Available], 0, client.Available);
					}

				} break;

			case Define.COMMAND_GET_AVG_STATUS_HOURLY:
			case Define.COMMAND_GET_AVG_STATUS_DAILY:
			case Define.COMMAND_GET_AVG_STATUS_MONTHLY: {

					// msg_num is the number of fixed-size records that follow the header.
					int msgNum = read.msg_num;
					listData = new List<object>();

					int structSize = 0;

					switch(dataType) {
					case SOLAR_TYPE_5000WS_ISV1:
						structSize = Marshal.SizeOf(typeof(Struct._ISV1_avg_current_status));
						break;
					case SOLAR_TYPE_12000TL_ISV2:
					case SOLAR_TYPE_12000TL_ISV3:
						structSize = Marshal.SizeOf(typeof(Struct._ISV2_avg_current_status));
						break;
					case SOLAR_TYPE_3500WS1K_ISV4:
						structSize = Marshal.SizeOf(typeof(Struct._ISV4_avg_current_status));
						break;
					case SOLAR_TYPE_8000WS1K_ISV5:
						structSize = Marshal.SizeOf(typeof(Struct._ISV5_avg_current_status));
						break;
					}

					List<byte> listReceiveBytes = new List<byte>();

					// An unknown type or a negative count reads nothing and reports an empty list.
					if(structSize <= 0 || msgNum < 0) {
						msgNum = 0;
					}

					// Computed as long so that a large count multiplied by the record size cannot
					// overflow int.
					long remainSize = (long) structSize * msgNum;
					// Each chunk is the largest whole number of records within 8000 bytes, and
					// never less than one record. With 300-byte records, 8000/300 = 26 gives 7800
					// bytes, so 100 records (30000 bytes) are read as 7800, 7800, 7800 and 6600. A
					// 9000-byte record gives Math.Max(0, 1) = 1, so chunks are 9000 bytes.
					int chunkSize = structSize > 0 ? Math.Max(8000 / structSize, 1) * structSize : 0;

					while(remainSize > 0) {
						int curChunkSize = 0;
						if(remainSize >= chunkSize) {
							curChunkSize = chunkSize;
						}
						else {
							curChunkSize = (int) remainSize;
						}

						byte[] curChunkBuffer = new byte[curChunkSize];
						remainSize -= curChunkSize;
						int curChunkOffset = Utils.ReadAll(client.GetStream(), curChunkBuffer);

						// A short read means the stream ended. The bytes received are kept and
						// reading stops.
						if(curChunkOffset < curChunkSize) {
							listReceiveBytes.AddRange(curChunkBuffer.Take(curChunkOffset));
							break;
						}

						listReceiveBytes.AddRange(curChunkBuffer);
					}

					receiveBytes = listReceiveBytes.ToArray();

					if(structSize > 0) {
						// The count is cut to the whole records actually received. For example,
						// 7850 bytes of 300-byte records gives 26 records, and the trailing 50
						// bytes are ignored.
						msgNum = Math.Min(msgNum, receiveBytes.Length / structSize);
					}

					for(int i = 0; i < msgNum; i++) {
						byte[] temp = new byte[structSize];
						for(int j = 0; j < structSize; j++) {
							temp[j] = receiveBytes[i * structSize + j];
						}

						OnParseAnalyticData(temp);
					}

					while(client.Available > 0) {
						client.GetStream().Read(new byte[client.Available], 0, client.Available);
					}

					// The list is passed with msg_id so that the listener can tell hourly, daily
					// and monthly replies apart.
					AnalyticCallback(
						listData, 
						read.msg_id
					);

					hasAnalytic = true;

				} break;

			case Define.COMMAND_GET_AVG_POWER_GENERATE_DAILY:
			case Define.COMMAND_GET_AVG_POWER_GENERATE_MONTHLY: {
					// Records are read one at a time, msg_num times, each sized by dataType.
					int msgNum = read.msg_num;
					listPG = new List<object>();

					for(int i = 0; i < msgNum; i++) {
						switch(dataType) {
						case SOLAR_TYPE_5000WS_ISV1: {
								receiveBytes = new byte [Marshal.SizeOf(typeof(Struct._ISV1_pg_data))];
							} break;
						case SOLAR_TYPE_12000TL_ISV2:
						case SOLAR_TYPE_12000TL_ISV3: {
								receiveBytes = new byte [Marshal.SizeOf(typeof(Struct._ISV2_pg_data))];
							} break;
						case SOLAR_TYPE_3500WS1K_ISV4: {

							} break;
						case SOLAR_TYPE_8000WS1K_ISV5: {
								receiveBytes = new byte [Marshal.SizeOf(typeof(Struct._ISV5_pg_data))];
							} break;
						}

						Utils.ReadAll(client.GetStream(), receiveBytes);
						OnParsetPG(receiveBytes);
					}

					PGCallback(
						listPG, 
						read.msg_id
					);

				} break;

			case Define.COMMAND_SETTING: 
			case Define.COMMAND_CHANGE_PASSWORD: {

					// These replies have no body; only the device's error_code is passed on.
					if(CommandCallback != null) { CommandCallback(true, read.error_code); }

				} break;

			case Define.COMMAND_DAY_PEAK: {

					// The day-peak body has one layout whatever dataType is.
					receiveBytes = new byte[Marshal.SizeOf(typeof(Struct._ISV5_day_peak))];
					Utils.ReadAll(client.GetStream(), receiveBytes);
					GCHandle dayPeakhandle = GCHandle.Alloc(receiveBytes, 
						GCHandleType.Pinned);
					Struct._ISV5_day_peak dayPeak = (Struct._ISV5_day_peak) Marshal.PtrToStructure(dayPeakhandle.AddrOfPinnedObject(), 
						typeof(Struct._ISV5_day_peak));
					dayPeakhandle.Free();

					if(DayPeakCallback != null) { DayPeakCallback(dayPeak); }

				} break;
			};
		}
		else {
			switch(read.msg_id) {
			case Define.COMMAND_LOG_IN: {
					 
					// The listener gets the device's error_code here and not LOG_IN_FAIL, and then
					// the connection is dropped.
					if(SocketCallback != null) { SocketCallback(read.error_code); }
					Release();

				} break;

			case Define.COMMAND_GET_LAST_STATUS: {

					if(ErrorCallback != null) { ErrorCallback(true, read.error_code); }

				} break;

			// Failed replies to average-status requests are ignored, as are those to any message
			// id not listed here.
			case Define.COMMAND_GET_AVG_STATUS: {

				} break;

			case Define.COMMAND_SETTING:
			case Define.COMMAND_CHANGE_PASSWORD: {

					if(CommandCallback != null) { CommandCallback(false, read.error_code); }

				} break;
			};
		}
	}

	/// <summary>
	/// Marshals a status body into the struct type for dataType. The callback fires only for
	/// last-status replies (isGeneral true), and an unknown dataType parses nothing.
	/// </summary>
	private void OnParseGeneraStatus(byte[] packet, bool isGeneral) {
		Debug.Log("Response " + Utils.GetArrayString(packet));

		GCHandle handle = GCHandle.Alloc(packet, 
			GCHandleType.Pinned);

		switch(dataType) {
		case SOLAR_TYPE_5000WS_ISV1: {
				Struct._ISV1_data data = (Struct._ISV1_data) Marshal.PtrToStructure(handle.AddrOfPinnedObject(), 
					typeof(Struct._ISV1_data));

				if(isGeneral && GeneralStatusCallback != null) { GeneralStatusCallback(data); }

			} break;
		case SOLAR_TYPE_12000TL_ISV2:
		case SOLAR_TYPE_12000TL_ISV3: {
				Struct._ISV2_data data = (Struct._ISV2_data) Marshal.PtrToStructure(handle.AddrOfPinnedObject(), 
					typeof(Struct._ISV2_data));

				if(isGeneral && GeneralStatusCallback != null) { GeneralStatusCallback(data); }

			} break;
		case SOLAR_TYPE_3500WS1K_ISV4: {

				Struct._ISV4_data data = (Struct._ISV4_data) Marshal.PtrToStructure(handle.AddrOfPinnedObject(), 
					typeof(Struct._ISV4_data));

				if(isGeneral && GeneralStatusCallback != null) { GeneralStatusCallback(data); }

			} break;
		case SOLAR_TYPE_8000WS1K_ISV5: {

				Struct._ISV5_data data = (Struct._ISV5_data) Marshal.PtrToStructure(handle.AddrOfPinnedObject(), 
					typeof(Struct._ISV5_data));

				if(isGeneral && GeneralStatusCallback != null) { GeneralStatusCallback(data); }

			} break;
		}

		handle.Free();
	}

	/// <summary>
	/// Appends one record to listData, so the caller must create listData first.
	/// </summary>
	private void OnParseAnalyticData(byte[] packet) {
		GCHandle handle = GCHandle.Alloc(packet, 
			GCHandleType.Pinned);

		switch(dataType) {
		case SOLAR_TYPE_5000WS_ISV1: {
				Struct._ISV1_avg_current_status data = (Struct._ISV1_avg_current_status) Marshal.PtrToStructure(handle.AddrOfPinnedObject(), 
					typeof(Struct._ISV1_avg_current_status));

				listData.Add(data);

			} break;
		case SOLAR_TYPE_12000TL_ISV2:
		case SOLAR_TYPE_12000TL_ISV3: {
				Struct._ISV2_avg_current_status data = (Struct._ISV2_avg_current_status) Marshal.PtrToStructure(handle.AddrOfPinnedObject(), 
					typeof(Struct._ISV2_avg_current_status));

				listData.Add(data);

			} break;
		case SOLAR_TYPE_3500WS1K_ISV4: {

				Struct._ISV4_avg_current_status data = (Struct._ISV4_avg_current_status) Marshal.PtrToStructure(handle.AddrOfPinnedObject(), 
					typeof(Struct._ISV4_avg_current_status));

				listData.Add(data);

			} break;
		case SOLAR_TYPE_8000WS1K_ISV5: {

				Struct._ISV5_avg_current_status data = (Struct._ISV5_avg_current_status) Marshal.PtrToStructure(handle.AddrOfPinnedObject(), 
					typeof(Struct._ISV5_avg_current_status));

				listData.Add(data);

			} break;
		}

		handle.Free();
	}

	/// <summary>
	/// Appends one power-generation record to listPG, which the caller creates before the loop.
	/// </summary>
	private void OnParsetPG(byte[] packet) {
		GCHandle handle = GCHandle.Alloc(packet, 
			GCHandleType.Pinned);

		switch(dataType) {
		case SOLAR_TYPE_5000WS_ISV1: {
				Struct._ISV1_pg_data data = (Struct._ISV1_pg_data) Marshal.PtrToStructure(handle.AddrOfPinnedObject(), 
					typeof(Struct._ISV1_pg_data));

				listPG.Add(data);

			} break;
		case SOLAR_TYPE_12000TL_ISV2:
		case SOLAR_TYPE_12000TL_ISV3: {
				Struct._ISV2_pg_data data = (Struct._ISV2_pg_data) Marshal.PtrToStructure(handle.AddrOfPinnedObject(), 
					typeof(Struct._ISV2_pg_data));

				listPG.Add(data);

			} break;
		case SOLAR_TYPE_3500WS1K_ISV4: {

			} break;
		case SOLAR_TYPE_8000WS1K_ISV5: {

				Struct._ISV5_pg_data data = (Struct._ISV5_pg_data) Marshal.PtrToStructure(handle.AddrOfPinnedObject(), 
					typeof(Struct._ISV5_pg_data));

				listPG.Add(data);

			} break;
		}

		handle.Free();
	}

	#endregion	// Private Function

	#region Connect Socket
	/// <summary>
	/// Runs on a callback thread. The local client comes from AsyncState and hides the static
	/// field. On failure the socket is released before LOG_IN_FAIL is reported, and connectDone is
	/// never set.
	/// </summary>
	private void ConnectCallback(IAsyncResult ar) {
		try {
			TcpClient client = (TcpClient) ar.AsyncState;
			client.EndConnect(ar);
			Debug.Log("Socket connected");

			connectDone.Set();
		}
		catch(Exception exc) {
			Debug.Log(exc.ToString());
			Release();

			if(SocketCallback != null) { SocketCallback(LOG_IN_FAIL); }
		}
	}

	#endregion

	#region Ping Socket

	private void Ping() {
		StopPing();

		// The first firing comes 110000 ms after arming, and later firings follow at the same
		// interval. Each firing sends a ping under exchangeLock and reads the reply header;
		// OnReceiveResponse has no case for pings, so nothing is reported.
		pingTimer = new System.Threading.Timer((obj) => {
			Loom.RunAsync(() => {
				Struct._message_request_header requestPacket = new Struct._message_request_header();
				requestPacket.msg_id = Define.COMMAND_PING;
				lock(exchangeLock)
				if(SendCommand(Utils.GetBytesFromStruct(requestPacket))) {
					ReceiveResponse();
				}
			});
		}, null, 110000, 110000);
	}

	private void StopPing() {
		if (pingTimer != null) {
			try {
				// Change(-1, -1) cancels future firings before disposal. If either call throws,
				// the reference is still dropped.
				pingTimer.Change(-1, -1);
				pingTimer.Dispose();
				pingTimer = null;
			} catch (Exception) {
				pingTimer = null;
			}
		}
	}

	#endregion	// Ping Socket

	#region Get General Status

	/// <summary>
	/// Starts the get general status request.
	/// </summary>
	public void StartGetGeneralStatus() {
		// Stays false until the first poll reply is parsed. Due time 0 makes the first poll run at
		// once, and later polls follow every 10000 ms.
		canChangeTab = false;

		StopGetGeneralStatus();

		timer = new System.Threading.Timer((obj) => {
			// A request still reading its answer is left to finish: an interrupt would not stop the
			// read cleanly, and two threads would read the one stream.
			Thread previous = activeThread;
			if(previous != null && previous.IsAlive) return;
			// Reached only when no earlier poll thread is running, so this just drops the
			// reference to the finished thread.
			KillActiveThread();

			activeThread = new Thread(() => {
				Struct._message_request_header requestPacket = new Struct._message_request_header();
				requestPacket.msg_id = Define.COMMAND_GET_LAST_STATUS;
				lock(exchangeLock)
				if(SendCommand(Utils.GetBytesFromStruct(requestPacket))) {
					 Debug.Log("Send");

					ReceiveResponse();
				}
				else {
					 Debug.Log("Fail");
					// Lets an analytic request that is waiting on this flag go ahead even though
					// this poll failed.
					canChangeTab = true;
				} 
			});

			activeThread.Start();

		}, null, 0, 10000);
	}

	/// <summary>
	/// Stops the get general status request.
	/// </summary>
	public void StopGetGeneralStatus() {
		if (timer != null) {
			try {
				timer.Change(-1, -1);
				timer.Dispose();
				timer = null;
				 Debug.Log ("Dispose");
			} catch (Exception) {
				timer = null;
			}

		} else {
			Debug.Log ("Timer null");
		}

		// Interrupts whichever worker is current, not only a poll thread.
		KillActiveThread();
	}

	#endregion	// Get General Status

	#region Analytic

	public void StartGetAnalytic(DateTime requestDateTime, int msgID) {
		hasAnalytic = false;
		// Polling is stopped so that the analytic exchange does not alternate with status polls on
		// the stream.
		StopGetGeneralStatus();

		activeThread = new Thread(() => {
			// Spins in 10 ms steps while canChangeTab is false.
			while(!canChangeTab) {
				Thread.Sleep(10);
			}

			Struct._message_request_header requestPacket = new Struct._message_request_header();
			requestPacket.msg_id = (byte) msgID;
			// The request date is sent as text in str1 with the fixed pattern shown.
			requestPacket.str1 = requestDateTime.ToString("yyyy-MM-dd HH:mm:ss");

			lock(exchangeLock)
			if(SendCommand(Utils.GetBytesFromStruct(requestPacket))) {
				ReceiveResponse();
			}
		});

		activeThread.Start();
	}

	#endregion	// Analytic

	#region PG

	public void StartGetPG(DateTime requestDateTime, int msgID) {
		// The status poll timer is left running, so polls and this request take turns through
		// exchangeLock.
		KillActiveThread();

		activeThread = new Thread(() => {
			Struct._message_request_header requestPacket = new Struct._message_request_header();
			requestPacket.msg_id = (byte) msgID;
			requestPacket.str1 = requestDateTime.ToString("yyyy-MM-dd HH:mm:ss");
			lock(exchangeLock)
			if(SendCommand(Utils.GetBytesFromStruct(requestPacket))) {
				ReceiveResponse();
			}
		});

		activeThread.Start();
	}

	#endregion	// PG

	#region Utilities

	/// <summary>
	/// Interrupt takes effect only when the thread blocks in a sleep, wait or lock. A worker still
	/// waiting for exchangeLock is thrown out of that wait and never sends. With no thread, the
	/// NullReferenceException is caught and logged.
	/// </summary>
	private void KillActiveThread() {
		try {
			activeThread.Interrupt();
			activeThread = null;
		}
		catch(Exception exc) {
			Debug.Log(exc.Message);
		}
	}

	#endregion	// Utilities


	#region Setting

	/// <summary>
	/// The setting text goes in str1, and the reply reaches CommandCallback.
	/// </summary>
	public void SendSettingCommand(string command) {
		KillActiveThread();

		activeThread = new Thread(() => {
			Struct._message_request_header requestPacket = new Struct._message_request_header();
			requestPacket.msg_id = Define.COMMAND_SETTING;
			requestPacket.str1 = command;
			lock(exchangeLock)
			if(SendCommand(Utils.GetBytesFromStruct(requestPacket))) {
				ReceiveResponse();
			}
		});

		activeThread.Start();
	}

	/// <summary>
	/// The new password goes in str1, and the reply reaches CommandCallback.
	/// </summary>
	public void SendChangePassword(string newPassword) {
		KillActiveThread();
		
		activeThread = new Thread(() => {
			Struct._message_request_header requestPacket = new Struct._message_request_header();
			requestPacket.msg_id = Define.COMMAND_CHANGE_PASSWORD;
			requestPacket.str1 = newPassword;
			lock(exchangeLock)
			if(SendCommand(Utils.GetBytesFromStruct(requestPacket))) {
				ReceiveResponse();
			}
		});

		activeThread.Start();
	}

	/// <summary>
	/// Called from OnReceiveResponse after a last-status reply for ISV5 devices, on the thread that
	/// read that reply.
	/// </summary>
	private void GetDayPeak() {
		KillActiveThread();
		
		activeThread = new Thread(() => {
			Struct._message_request_header requestPacket = new Struct._message_request_header();
			requestPacket.msg_id = Define.COMMAND_DAY_PEAK;
			lock(exchangeLock)
			if(SendCommand(Utils.GetBytesFromStruct(requestPacket))) {
				ReceiveResponse();
			}
		});

		activeThread.Start();
	}

	#endregion	// Setting
}

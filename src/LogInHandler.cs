/*
 * Drives the login screen. Start fills the fields from saved PlayerPrefs, and LogIn validates the
 * input. For the built-in demo account it opens the next scene at once; otherwise it shows the
 * loading overlay, starts a 20-second timeout and sends the login on a background thread. The
 * reply reaches LogInTracker through SocketManager.SocketCallback, which is subscribed only while
 * enabled. LogInTracker stops the timeout, hides the overlay, and either saves the credentials and
 * changes scene or shows an error dialog. SaveSetting stores the address and port that LogIn later
 * reads.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class LogInHandler : MonoBehaviour
{        
    public EasyTween et;
        
    public InputField mUserName;     //Username
    public InputField mPassword;     //Password
    public InputField mAddress;       //Address of server
    public InputField mPort;          //Port
    public Toggle mRememberPassword; //Remember password    
    
	// Use this for initialization
	void Start ()
	{        
        UpdateData();
        UpdateSetting();
	}
    
    void OnEnable ()
    {
        SocketManager.SocketCallback += LogInTracker;                                                                                        
    }
    
    void OnDisable ()
    {
        SocketManager.SocketCallback -= LogInTracker;
    }

    public void LogIn()
    {
        
        // ValidateLogIn also writes SocketManager's data type and flag as a side effect, so it
        // runs before either branch.
        if (ValidateLogIn())
        {
            //Send data to server for logging in                                
            string username = mUserName.text;
            string password = mPassword.text;            
            // Address and port come from saved settings, not from the mAddress and mPort fields,
            // so edits take effect only after SaveSetting stores them.
            string address = PlayerPrefs.GetString("Address", string.Empty);
            string port = PlayerPrefs.GetString("Port", string.Empty);
            // The demo credentials skip the server entirely and load scene 1 without waiting for
            // any reply.
            if(username.Equals("apple_user") && password.Equals("apple_user"))
            {
                username = "admin";
                password = "<password>";
                address = "demo-server.example";
                port = "5001";
                SceneManager.LoadSceneAsync(1);
            }
            else {
                Loading.Instance.ShowLoading (true);
				//start timeout for 20 seconds then shuts the loading off
				TimeOutManager.GetInstance().StartTimeOut(20, () => {                   
                    OnLogInTimeOut();
				});
                // The socket login runs off the main thread, and its result arrives later through
                // LogInTracker.
                Loom.RunAsync(()=> {
                    SocketManager.Instance.StartLogIn(username, password, address, port);
                });
            }  
            
        }                                                               
    }
        
    /// <summary>
    /// Tracks down the code return from the server
    /// </summary>
    private void LogInTracker(int code)
    {
        
		// Any reply, whatever its code, ends the pending timeout and queues the overlay hide
		// before the code is examined.
		TimeOutManager.GetInstance ().StopTimeOut (); //Kill the thread
		Loom.QueueOnMainThread (()=> {
			Loading.Instance.ShowLoading (false);
		});
            // Codes 1 and 9 both report the access-limit error, and 2 reports an invalid name or
            // password. LOG_IN_FAIL and codes 3, 4, 5, 7 and 8 share the generic retry message.
            // Any other code, including 6, only hides the overlay again.
            switch (code)
            {

                case SocketManager.LOG_IN_SUCCESS: //Login success
                    
				Loom.QueueOnMainThread (()=> {
					// Credentials are saved only when the toggle is on; nothing here clears
					// earlier saved values when it is off.
					if (mRememberPassword.isOn)
					{
						SaveData ();
					}  
					Utils.GoToScene (1);
				});

                    break;
                case SocketManager.LOG_IN_FAIL: //Login fail
					Loom.QueueOnMainThread (() => {
						Dialog.Instance.ShowNotificationDialog("Lỗi", "Có lỗi xảy ra. Hãy thử lại.");                        
					});

                    break;
                case 1:
					Loom.QueueOnMainThread (() => {
						Dialog.Instance.ShowNotificationDialog("Lỗi", "Truy cập vượt quá giới hạn.");
					});

                    break;
                case 2:// Invalid username/password
					Loom.QueueOnMainThread (() => {
						Dialog.Instance.ShowNotificationDialog ("Lỗi", "Tên hoặc mật khẩu không hợp lệ.");
					});
                    break;
                case 3://In use
                case 4://DIsable
                case 5://Blocked
                case 7://Machine name not found
                case 8://Invalid password
					Loom.QueueOnMainThread (() => {
						Dialog.Instance.ShowNotificationDialog("Lỗi", "Có lỗi xảy ra. Hãy thử lại.");
					});
					break;
                case 9:
					Loom.QueueOnMainThread (() => {
						Dialog.Instance.ShowNotificationDialog("Lỗi", "Truy cập vượt quá giới hạn.");
					});

                    break;
                default:
				Loom.QueueOnMainThread(()=> {
					Loading.Instance.ShowLoading(false);
				});
                break;
            }
        }
    
    ///////////////
    /// Utility //
    /// /////////
    /// <summary>
    /// Simple username/password validation
    /// </summary>
    /// <returns></returns>
    private bool ValidateLogIn()
    {
        // The demo account bypasses the address, port and emptiness checks and fixes the data
        // type.
        if (mUserName.text.Equals("apple_user") && mPassword.text.Equals("apple_user"))
        {
            SocketManager.dataType = SocketManager.SOLAR_TYPE_5000WS_ISV1;
            SocketManager.isApple = true;
            return true;
        }
        else
        {
            SocketManager.isApple = false;
            // Settings are checked before the account, so a missing address or port is reported
            // even when the name is also empty.
            if (!CheckSetting())
            {
                Dialog.Instance.ShowNotificationDialog("Lỗi", "Chưa cấu hình mạng.");
                return false;
            }
            if (!CheckAccount())
            {
                Dialog.Instance.ShowNotificationDialog("Lỗi", "Tên hoặc mật khẩu không hợp lệ.");
                return false;
            }
        }
        
        return true;
    }     
    /// <summary>
    /// Update login data
    /// </summary>
    private void UpdateData()
    {
        // Missing keys load as empty strings, so a first run shows blank fields and the toggle
        // keeps its scene value.
        string username = PlayerPrefs.GetString("Username", string.Empty);
        string password = PlayerPrefs.GetString("Password", string.Empty);
        int rememberPassword = PlayerPrefs.GetInt("RememberPassword", 0);
        mUserName.text = username;
        mPassword.text = password;
        if (rememberPassword > 0)
            mRememberPassword.isOn = true;
    }
    
    private void UpdateSetting()
    {
        string address = PlayerPrefs.GetString("Address", string.Empty);
        string port = PlayerPrefs.GetString("Port", string.Empty);
        mAddress.text = address;
        mPort.text = port;
    }
    
    public void SaveSetting()
    {
        Debug.Log(mAddress.text);
        // Only emptiness is checked, so any non-empty text is stored as the address.
        bool validIP = !string.IsNullOrEmpty(mAddress.text);
        if (!validIP)
        {
            Dialog.Instance.ShowNotificationDialog("Lỗi", "Địa chỉ không chính xác.");
            return;
        }
        if (string.IsNullOrEmpty(mPort.text))
        {
            Dialog.Instance.ShowNotificationDialog("Lỗi", "Cổng không chính xác.");
            return;
        }
        PlayerPrefs.SetString("Address", mAddress.text);
        PlayerPrefs.SetString("Port", mPort.text);
        // The settings panel animation runs only after both values are saved.
        et.OpenCloseObjectAnimation();        
    }
    
    private void SaveData()
    {
        PlayerPrefs.SetString("Username", mUserName.text);
        PlayerPrefs.SetString("Password", mPassword.text);
        // Storing 1 here makes UpdateData turn the remember toggle on at the next start.
        PlayerPrefs.SetInt("RememberPassword", 1);
    }
    
    private bool CheckSetting()
    {
        return !string.IsNullOrEmpty(PlayerPrefs.GetString("Address", string.Empty)) && !string.IsNullOrEmpty(PlayerPrefs.GetString("Port", string.Empty));
    }
    
    private bool CheckAccount()
    {
        return !string.IsNullOrEmpty(mUserName.text) && !string.IsNullOrEmpty(mPassword.text);
    }
    
    private bool ValidateIPv4(string ipString)
    {
        byte tempForParsing;
        string[] splitValues = ipString.Split('.');
        Debug.Log("Len "+ splitValues.Length);
        if (splitValues.Length != 4)
            return false;
        return splitValues.All(r => byte.TryParse(r, out tempForParsing));
    }

	private void OnLogInTimeOut()
	{
		Loom.QueueOnMainThread (() => {
			Loading.Instance.ShowLoading(false);
		});
		SocketManager.Instance.Release ();
	}

    
}

/*
 * Drives the main app screen: it starts the inverter status stream shortly after load, swaps which
 * data is requested as tabs change, and reloads scene 0 on socket errors, a long pause or a
 * successful password change. Tab changes reach ChangeTab through TabHandler's page-change event,
 * whether they start from a toggle or from a swipe here. OnSwipeEnd lowers tabContent's transition
 * speed and TabHandler restores it. Analytic requests chain: an analytic reply triggers a PG
 * request, and the PG reply stops the shared TimeOutManager timeout and hides the loading overlay.
 * Most socket work runs through Loom.RunAsync, and UI updates return through
 * Loom.QueueOnMainThread.
 */
using System;
using System.Collections.Generic;
using System.Net.Sockets;
using System.Timers;
using Prime31.TransitionKit;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;

public class SunEnergyHandler : MonoBehaviour {
    /// <summary>
    /// Set in Awake and cleared in OnDestroy, so Instance is null before the first Awake and after
    /// this object is destroyed.
    /// </summary>
    private static SunEnergyHandler instance;
    public static SunEnergyHandler Instance { get { return instance; } }

    public Text errorText;

    public Toggle[] tabs;
    public GameObject calendar;
    public HorizontalScrollSnap tabContent;
    /// <summary>
    /// When true, Escape goes to OnBackPressedCallback and swipes are ignored.
    /// </summary>
    [HideInInspector] public bool isFullScreen;
    /// <summary>
    /// Starts at 0, so a first ChangeTab(0) returns at once without requesting anything.
    /// </summary>
    private int currentIndex;

    /// <summary>
    /// Counts taps for GoToPrivateSetting; ResetCount clears it.
    /// </summary>
    private int touchCount;

    public delegate void OnBackPressed();
    public event OnBackPressed OnBackPressedCallback;

    [Header("Change password")]
    public InputField oldPassword;
    public InputField newPassword;

    #region MONOBEHAVIOUR FUNCTION

    void Awake() {
        instance = this;
    }

    void Start() {
        isFullScreen = false;
        // The first status request is delayed by half a second.
        Invoke("GetData", 0.5f);
    }

    /// <summary>
    /// Real time at the moment the app paused, compared on resume.
    /// </summary>
    private float pauseTime;

    void OnApplicationPause(bool pauseStatus) {
        // If the app stays paused for 300 seconds, the socket is released and scene 0 reloads.
        // Game time stands still while paused, so on resume the time away is measured in real
        // time; resuming before then does nothing.
        if (pauseStatus) {
            pauseTime = Time.realtimeSinceStartup;
            Invoke("Restart", 300);
        }
        else {
            CancelInvoke("Restart");
            if (Time.realtimeSinceStartup - pauseTime >= 300) Restart();
        }
    }

    void Restart() {
        // The socket is released before the reload so the scene-0 flow starts from no connection.
        SocketManager.Instance.Release();
        SceneManager.LoadSceneAsync(0);
    }

    void OnDestroy() {
        instance = null;
    }

    void GetData() {
        // The early return skips the request entirely when isApple is set; the same check guards
        // the analytic requests below.
        if (SocketManager.isApple) return;
        Loom.RunAsync(() => {
            SocketManager.Instance.StartGetGeneralStatus();
        });
    }

    void Update() {
        // Escape is handled in priority order: a full-screen view gets the back callback, then an
        // open calendar is cancelled, and otherwise an exit confirmation appears only while the
        // loading overlay is hidden. If loading is showing, the key does nothing.
        if (Input.GetKeyDown(KeyCode.Escape)) {
            if (isFullScreen) {
                if (OnBackPressedCallback != null)
                    this.OnBackPressedCallback();
            }
			else if (calendar.activeSelf) {
				calendar.GetComponent<CalendarHandler>().Cancel();
			}
			else if (!Loading.Instance.gameObject.activeSelf) {
                Dialog.Instance.ShowConfirmDialog("Thoát", "Bạn có muốn thoát ứng dụng?", () => {
                    SocketManager.Instance.Release();
                    Application.Quit();
                });
            }
        }
    }

    #endregion

    // ---------------------------------------------------------------

    #region EVENT

    void OnEnable() {
        // Subscriptions here mirror the removals in OnDisable, so a disabled handler gets no
        // socket or swipe callbacks.
        SocketManager.ErrorCallback += OnError;

        SocketManager.AnalyticCallback += OnGetAnalyticData;
        SocketManager.PGCallback += OnGetPGData;

        HedgehogTeam.EasyTouch.EasyTouch.On_SwipeEnd += OnSwipeEnd;
    }

    void OnDisable() {
        SocketManager.ErrorCallback -= OnError;

        SocketManager.AnalyticCallback -= OnGetAnalyticData;
        SocketManager.PGCallback -= OnGetPGData;

        HedgehogTeam.EasyTouch.EasyTouch.On_SwipeEnd -= OnSwipeEnd;
    }

    #endregion

    // ---------------------------------------------------------------

    #region INTERACT

    /// <param name="index">
    /// 0: trạng thái hoạt động của biến tần
    /// 1: phân tích
    /// 2: theo dõi bên ngoài
    /// 3: cài đặt
    /// </param>
    public void ChangeTab(int index) {
        // Re-selecting the current tab sends nothing, which keeps a repeated page event from
        // restarting requests.
        if (index == currentIndex) {
            return;
        }

        switch (index) {
            case 0:
            case 2:
                // Tabs 0 and 2 share the general status stream, so moving between them leaves it
                // running. Coming from tab 1 or 3 restarts it; for example, going 3 → 0 starts it
                // again after case 3 stopped it.
                if ((index == 0 && currentIndex == 2) || (index == 2 && currentIndex == 0)) {
                    break;
                }

				if (!SocketManager.isApple) {
					Loom.RunAsync(() => {
						SocketManager.Instance.StartGetGeneralStatus();
					});
				}
				break;

            case 1:
                if (SocketManager.isApple) break;

                // A 10-second timeout hides the loading overlay if no PG reply arrives to stop it
                // first.
                TimeOutManager.GetInstance().StartTimeOut(10, () => {
                    Loom.QueueOnMainThread(() => Loading.Instance.ShowLoading(false));
                });
                Loom.QueueOnMainThread(() => Loading.Instance.ShowLoading(true));

                DateTime dateTime = DateTime.Now;
                // Re-arms the chain so the analytic reply goes on to request PG data.
                continuous = true;

                Loom.RunAsync(() => {
                    // type holds the analytic command last chosen by OnChangeAnalyticType, or the
                    // hourly default.
                    SocketManager.Instance.StartGetAnalytic(dateTime, type);
                });
                break;

            case 3:
				Loom.RunAsync(() => {
					// Leaving for tab 3 stops the status stream; the request is not restarted
					// until a move to tab 0 or 2.
					SocketManager.Instance.StopGetGeneralStatus();
				});
				break;
        }

        // Recorded for every index, including the 0↔2 moves that send nothing.
        currentIndex = index;
    }

    /// <summary>
    /// The analytic command sent by ChangeTab and OnChangeAnalyticType; OnChangeAnalyticType
    /// replaces it with the number in the selected toggle's name.
    /// </summary>
    [HideInInspector] public int type = Define.COMMAND_GET_AVG_STATUS_HOURLY;
    /// <summary>
    /// Gates OnGetAnalyticData's follow-up PG request.
    /// </summary>
    [HideInInspector] public bool continuous = true;

    private void OnError(bool isError, int error)
    {
        // Releases on the calling thread; only the dialog and the scene load are deferred to the
        // main thread.
        SocketManager.Instance.Release();
        Loom.QueueOnMainThread(() =>
        {
            // Error code 10 shows a connection-error dialog, and its button reloads scene 0. Any
            // other code reloads scene 0 straight away.
            if (error == 10) {
                Dialog.Instance.ShowErrorDialog("Lỗi", "Lỗi kết nối đến biến tần", () =>
                {
                    Dialog.Instance.HideDialog();
                    SceneManager.LoadSceneAsync(0);
                });
            }
            else {
                SceneManager.LoadSceneAsync(0);
            }
        });
    }

    private void OnGetPGData(List<object> datas, int id)
    {
        // The last step of the analytic chain, and it ends the loading state that ChangeTab or
        // OnChangeAnalyticType started.
        TimeOutManager.GetInstance().StopTimeOut();
        Loom.QueueOnMainThread(() => Loading.Instance.ShowLoading(false));
    }

    private void OnGetAnalyticData(List<object> datas, int id)
    {
        DateTime dateTime = DateTime.Now;
        // No PG follow-up is sent for the SOLAR_TYPE_3500WS1K_ISV4 data type or when continuous is
        // false. In those cases OnGetPGData never fires, and only the timeout hides the overlay.
        if (continuous && SocketManager.dataType != SocketManager.SOLAR_TYPE_3500WS1K_ISV4)
        {
            Loom.RunAsync(() =>
            {
                SocketManager.Instance.StartGetPG(dateTime, Define.COMMAND_GET_AVG_POWER_GENERATE_DAILY);
            });
        }
    }

    public void OnChangeAnalyticType(Toggle toggle) {
        if (SocketManager.isApple) return;

        // Toggle groups also fire this for the toggle turning off; only the one turning on sends a
        // request.
        if (toggle.isOn) {
            // The toggle's name must be an integer command id, or int.Parse throws a
            // FormatException.
            type = int.Parse(toggle.name);
            
            TimeOutManager.GetInstance().StartTimeOut(10, () => {
                Loom.QueueOnMainThread(() => Loading.Instance.ShowLoading(false));
            });
            Loom.QueueOnMainThread(() => Loading.Instance.ShowLoading(true));

            DateTime dateTime = DateTime.Now;
            // No PG request follows unless continuous is true and the data type is not
            // SOLAR_TYPE_3500WS1K_ISV4.
            Loom.RunAsync(() => {
                SocketManager.Instance.StartGetAnalytic(dateTime, type);
            });
        }
    }

    public void GoToPrivateSetting() {
        // Five taps, each within 2 seconds of the one before, open scene 2. Each tap re-arms
        // ResetCount, so taps at 0, 1, 2.5, 4 and 5.9 s reach five, while a 2-second gap starts
        // the count over.
        touchCount++;
        CancelInvoke("ResetCount");
        Invoke("ResetCount", 2);

        if (touchCount >= 5) {
            touchCount = 0;

            SocketManager.Instance.StopGetGeneralStatus();

            SceneManager.LoadSceneAsync(2);
        }
    }

    private void ResetCount() {
        touchCount = 0;
    }

    #endregion

    // --------------------------------------------------------------------------

    #region CHANGE PASSWORD

    public void ChangePassword() {
        // Checks run in order: both fields filled, new password at least 5 characters, old
        // password equal to SocketManager's currentPassword. Each failure shows its own dialog and
        // sends nothing.
        if (string.IsNullOrEmpty(oldPassword.text) || string.IsNullOrEmpty(newPassword.text)) {
            Dialog.Instance.ShowErrorDialog("Thay đổi mật khẩu", "Hãy nhập vào mật khẩu cũ và mật khẩu mới", () => {
                Dialog.Instance.HideDialog();
            });
            return;
        }

        if (newPassword.text.Length < 5) {
            Dialog.Instance.ShowErrorDialog("Thay đổi mật khẩu", "Hãy nhập vào mật khẩu có ít nhất 5 kí tự", () => {
                Dialog.Instance.HideDialog();
            });
            return;
        }

        if (!oldPassword.text.Equals(SocketManager.Instance.currentPassword)) {
            Dialog.Instance.ShowErrorDialog("Thay đổi mật khẩu", "Mật khẩu cũ không đúng", () => {
				Dialog.Instance.HideDialog();
            });
            return;
        }

        // The callback is set before sending so the reply reaches OnCommandCallback.
        SocketManager.Instance.CommandCallback = OnCommandCallback;
        Loading.Instance.ShowLoading(true);
        Loom.RunAsync(() => {
            SocketManager.Instance.SendChangePassword(newPassword.text);
        });
    }

    private void OnCommandCallback(bool success, int error)
    {
        TimeOutManager.GetInstance().StopTimeOut();
        Loom.QueueOnMainThread(() => {
            Loading.Instance.ShowLoading(false);
            if (success)
            {
                Dialog.Instance.ShowErrorDialog("Thay đổi mật khẩu", "Thay đổi mật khẩu thành công", () =>
                {
                    // After a successful change, the socket is released and scene 0 reloads, so
                    // the app reconnects from the start.
                    SocketManager.Instance.Release();
                    Dialog.Instance.HideDialog();
                    SceneManager.LoadSceneAsync(0);
                });
            }
            else
            {
                string errorText = string.Empty;
                // Codes 1 and 2 have messages; for any other failure code the dialog shows an
                // empty message.
                if (error == 1)
                {
                    errorText = "Lỗi cơ sở dữ liệu";
                }
                else if (error == 2)
                {
                    errorText = "Lỗi thread hệ thống, cần reset cứng thiết bị";
                }

				Dialog.Instance.ShowErrorDialog("Thay đổi mật khẩu", errorText, () =>
				{
					Dialog.Instance.HideDialog();
				});
			}
            
        });
    }

    #endregion

    // ----------------------------------------------------------

    #region GESTURE

    private void OnSwipeEnd(HedgehogTeam.EasyTouch.Gesture gesture) {
        // Swipes are ignored while loading, a dialog or a full-screen view is showing.
        if (Loading.Instance.gameObject.activeSelf 
            || Dialog.Instance.dialogContent.activeSelf
            || isFullScreen) {
            return;
        }

        // The slow speed applies to this swipe; TabHandler sets it back to 200 half a second after
        // the page changes.
        tabContent.transitionSpeed = 40f;

        int temp = currentIndex - 1;
        switch (gesture.swipe) {
            // A right swipe selects the previous tab and a left swipe selects the next, clamped to
            // the ends. From tab 0, a right swipe re-selects tab 0.
            case HedgehogTeam.EasyTouch.EasyTouch.SwipeDirection.Right: {
                if (temp < 0) {
                    temp = 0;
                }
                tabs[temp].isOn = true;
                break;
            }

            case HedgehogTeam.EasyTouch.EasyTouch.SwipeDirection.Left: {
                temp = currentIndex + 1;
                if (temp > tabs.Length-1) {
                    temp = tabs.Length - 1;
                }
                tabs[temp].isOn = true;
                break;
            }
        }
    }

    #endregion
}

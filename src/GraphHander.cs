using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Graph panel for one period; graphType 0 is day, 1 is hour, 2 is month. It listens to the
/// SocketManager analytic and PG events only while enabled.
/// </summary>
public class GraphHander : MonoBehaviour
{
	public int graphType; // 0 is day, 1 is hour, 2 is month
	public GraphDataGenerator graphGen;
	public GraphDataGenerator pgGen;
	public Loading loading;
	public Text graphDate;
	public CalendarHandler calendar;
	public SunEnergyHandler sunHandler;
	[HideInInspector] public bool canUpdate;
	private int count;
	private List<object> previousData;

	// Use this for initialization
	void Start ()
	{
		// Update time label
		if (graphType == 0) {
			graphDate.text = DateTime.Now.ToString ("dd/MM/yyyy");
		}
		else if (graphType == 2) {
			graphDate.text = DateTime.Now.ToString ("MM/yyyy");
			// In month mode the panel hides itself for this data type, so it will not receive data
			// for it.
			if (SocketManager.dataType == SocketManager.SOLAR_TYPE_3500WS1K_ISV4) {
				gameObject.SetActive (false);
			}
		}
	}
	
	void OnEnable ()
	{						
		// Set again on every enable. Both handlers return early while it is false.
		this.canUpdate = true;
		SocketManager.AnalyticCallback += OnGetAnalyticData;
		SocketManager.PGCallback += OnGetPGData;
	}
	
	void OnDisable ()
	{
		// The events are static, so a disabled panel that stayed subscribed would keep being
		// called and keep drawing.
		SocketManager.AnalyticCallback -= OnGetAnalyticData;
		SocketManager.PGCallback -= OnGetPGData;
	}
	
	private void OnGetAnalyticData (List<object> datas, int id)
	{										
		if (!this.canUpdate)
			return;
			
					
		// Callbacks can arrive from the socket thread, so all graph work is queued to the main
		// thread.
		Loom.QueueOnMainThread (() => {			
			if (datas != null && graphGen != null)
			{				
				// The graph is the engine's, so it is filled on the main thread.
				Loom.QueueOnMainThread (() => {
					try{
						graphGen.GenerateData (datas, id);	
						// Kept only after a successful draw. If a later dataset throws, this copy
						// is drawn again instead.
						previousData = datas;
						// While continuous updates run, the loading overlay stays until the
						// timeout fires. ChooseDate clears continuous, so a picked date ends the
						// loading here.
						if (!sunHandler.continuous || SocketManager.dataType == SocketManager.SOLAR_TYPE_3500WS1K_ISV4) // If is not updating continuously, we can shut it down the timeout. Dont want loading to hang around for 5min
						{						
							TimeOutManager.GetInstance().StopTimeOut ();//Kill the thread
							Loom.QueueOnMainThread(()=> {
								loading.ShowLoading(false);
							});
						}					
					}catch (Exception e) {
						Debug.Log (e.ToString ());
						if (previousData == null || previousData.Count == 0) {
							if (count < 3)
								count = 0;
							else {
								if (graphType == 0) {									
									SocketManager.Instance.StartGetAnalytic (DateTime.Now, Define.COMMAND_GET_AVG_STATUS_HOURLY);
								}
							}	
							count++;
						} 
						else {
							graphGen.GenerateData (previousData, id);
						}
					}

				});
				
			}
		});
	}

	private void OnGetPGData (List<object> datas, int id)
	{
		if (!this.canUpdate)
			return;
		
		Loom.QueueOnMainThread (() => {
			if (datas != null && pgGen != null)
			{
				pgGen.GeneratePG (datas, id);
			}
		});
	}

	/// <summary>
	/// mode 0 accepts only day picks and mode 1 only month picks. The offset turns the picked type
	/// into a command: a day pick (0) becomes 6 for the analytic request, and a month pick (1)
	/// becomes 9 for the PG request.
	/// </summary>
	public void ChooseDate (int mode) {
		// 0 is day, 1 is month
		calendar.ShowDatePicker (delegate (DateTime d, int type) {
			// type is what was picked: 0 day, 1 month, 2 year
			if (mode == 0 && type > 0) {
				return;
			}
			if (mode == 1 && type != 1) {
				return;
			}
			Debug.Log ("Mode " + mode + " " + d.ToString ());
			sunHandler.continuous = false;
			//start timeout for 10 seconds then shuts the loading off
			TimeOutManager.GetInstance().StartTimeOut(10, () => {
				Loom.QueueOnMainThread(()=> {
					loading.gameObject.SetActive(false);
				});
			});
			Loom.QueueOnMainThread(()=> {
				loading.gameObject.SetActive(true);
			});
			if (mode == 0) {
				type += 6;
				Loom.QueueOnMainThread (() => {					
					graphDate.text = d.ToString ("dd/MM/yyyy");
				});
				Loom.RunAsync(()=>{
					SocketManager.Instance.StartGetAnalytic (d, type);
				});
			} 
			else {
				type += 8;
				Loom.QueueOnMainThread (() => {
					graphDate.text = d.ToString ("MM/yyyy");		
				});
				// Set before the request runs, so the PG data is generated for the picked month.
				pgGen.timeChoosen = d;
				Loom.RunAsync(()=>{					
					SocketManager.Instance.StartGetPG (d, type);
				});
			}

		}, DateTime.Now);
	}
}

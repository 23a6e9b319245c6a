/*
 * Sends device setting commands from UI events and reports their outcome. Each handler starts a
 * 5-second timeout, records the command's display name in currentCommand, and sends the command's
 * prefix with the UI-supplied argument appended. SocketManager's CommandCallback, subscribed while
 * enabled, stops the timeout, hides the loading overlay and shows that name with a success or
 * failure suffix. If no reply arrives, the timeout hides the overlay and shows an error dialog
 * instead.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class PrivateSetting : MonoBehaviour
{
    public Dialog dialog;
    public Loading loading;
    /// <summary>
    /// Holds only the latest command name, so a reply is labelled with whichever command was sent
    /// last.
    /// </summary>
    private string currentCommand; //Setting command

    private bool canControl;

    void Start()
    {        
        canControl = true;
    }

    void OnEnable ()
    {
        //Register event when get setting callback
        SocketManager.Instance.CommandCallback += OnCommandCallback;
    }

    void OnDisable ()
    {
        SocketManager.Instance.CommandCallback -= OnCommandCallback;
    }

    /// <summary>
    /// On supply power to load change
    /// Use this for UI event hooking
    /// </summary>
    /// <param name="command"></param>
    public void OnPowerSupplyChange (string command)
    {        
        if (!canControl)
            return;
		// The timeout starts before the send, so a command that never gets a reply still ends in
		// the error dialog.
		TimeOut ();
        currentCommand = SettingCommand.SET_ENABLE_DISABLE_MACHINE_SUPPLY_POWER_TO_THE_LOADS.commandName;
		SocketManager.Instance.SendSettingCommand(SettingCommand.SET_ENABLE_DISABLE_MACHINE_SUPPLY_POWER_TO_THE_LOADS.value + command);
    }

    /// <summary>
    /// On change solar energy distribution, change capacity
    /// Use this for UI event hooking
    /// </summary>
    /// <param name="command"></param>
    public void OnSolarEnergyDistributionChanged (string command)
    {        
        if (!canControl)
            return;
		TimeOut ();
        currentCommand = SettingCommand.SET_SOLAR_ENERGY_DISTRIBUTION_OF_PRIORITY.commandName;
		SocketManager.Instance.SendSettingCommand(SettingCommand.SET_SOLAR_ENERGY_DISTRIBUTION_OF_PRIORITY.value + command);    
    }

    public void OnEnergyDistributionChanged (Button button)
    {        
        if (!canControl)
            return;
		TimeOut ();
        // The argument is the parent object's name followed by the button's name: a button named 1
        // under a parent named 0 appends "01".
        string command = button.gameObject.transform.parent.gameObject.name + button.name;
        Debug.Log(command);
        currentCommand = SettingCommand.SET_ENEGRY_DISTRIBUTION.commandName;
		SocketManager.Instance.SendSettingCommand(SettingCommand.SET_ENEGRY_DISTRIBUTION.value + command);
    }

    public void OnBatteryTypeChanged (int index)
    {      
        if (!canControl)
            return;
		TimeOut ();
        // The dropdown index becomes the argument as plain text, so index 2 appends "2".
        string command = "" + index;
        currentCommand = SettingCommand.SET_BATTERY_TYPE.commandName;
        SocketManager.Instance.SendSettingCommand(SettingCommand.SET_BATTERY_TYPE.value + command);
    }
    
	private void TimeOut ()
	{
		//start timeout for 5 seconds then shuts the loading off		
		TimeOutManager.GetInstance ().StartTimeOut (5, () => {
			Loom.QueueOnMainThread(()=> {							
				loading.ShowLoading (false);											
				dialog.ShowErrorDialog("Lỗi", "Có lỗi xảy ra hãy thử lại", 
				()=>{
					// Retry callback
				});
			});
		});
	}

    private void OnCommandCallback (bool success, int error)
    {
		//Kill the thread
		TimeOutManager.GetInstance().StopTimeOut();
        Loom.QueueOnMainThread(()=> {
            loading.ShowLoading(false);              
            string result = (success)?" thành công":" không thành công";           
            dialog.ShowNotificationDialog("Cài đặt", currentCommand + result);
       });
    }
}

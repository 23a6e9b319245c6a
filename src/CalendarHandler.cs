/*
 * Drives a date picker built from a grid of toggles. ShowDatePicker stores a callback and
 * activates the object, and OnEnable then collects the grid toggles in child order, subscribes
 * ChooseDate to the group's change event and scales the panel in. ShowCalendar then fills the
 * cells for the month. ChooseDate, ChooseMonth and ChooseYear pass a date and a code of 0, 1 or 2
 * to the callback, clear it, and hide the panel. ShowCalendar needs OnEnable to have filled dates
 * first.
 */
using UnityEngine;
using System;
using UnityEngine.UI;

public class CalendarHandler : MonoBehaviour {
	public Transform dateHolder;
	public Text month;
	public Text year;
	public BetterToggleGroup dateGroup;
	Toggle[] dates;

	void Start () {
		
	}

	void OnEnable(){
		dateGroup.OnChange += ChooseDate;	
		dates = new Toggle[dateHolder.childCount];
		for (int i = 0; i < dates.Length; i++) {
			dates[i] = dateHolder.GetChild(i).gameObject.GetComponent<Toggle>();
		}

		gameObject.transform.localScale = Vector3.zero;
		LeanTween.scale(gameObject,Vector3.one,0.3f);
	}

	void OnDisable(){
		dateGroup.OnChange -= ChooseDate;
	}

	DateTime currentTime;
	public void ShowCalendar(DateTime time){
		month.text = time.ToString("MMM");
		year.text = time.ToString("yyyy");
		DateTime firstDay = new DateTime(time.Year,time.Month,1,0,0,0);
		DateTime previous = firstDay.AddMonths(-1);
		DateTime next = firstDay.AddMonths(1);
		// DayOfWeek counts Sunday as 0, so column 0 is Sunday. A month starting on Wednesday gives
		// 3, and cells 0 to 2 show the previous month.
		int startIndex = (int)firstDay.DayOfWeek;

		for (int i = 0; i < dates.Length; i++) {
			// A for-loop variable is shared by every iteration, so each closure needs its own
			// copy.
			int finalI = i;
			dates[finalI].isOn = false;
			if(finalI < startIndex){
				// With a 30-day previous month and startIndex 3, cell 0 shows 28 and cell 2 shows
				// 30.
				int previousDay = DateTime.DaysInMonth(previous.Year,previous.Month)-startIndex+finalI+1;
				// Text and marker change only when the cell is turned edge-on at 90 degrees, so
				// the swap stays hidden before it turns back.
				LeanTween.rotateY(dates[finalI].gameObject,90,0.2f).setOnComplete(()=>{
					dates[finalI].GetComponentInChildren<Text>().text = previousDay+"";
					dates[finalI].transform.GetChild(2).gameObject.SetActive(true);
					LeanTween.rotateY(dates[finalI].gameObject,0,0.2f);

				});
			}else if(finalI < DateTime.DaysInMonth(firstDay.Year,firstDay.Month)+startIndex){
				LeanTween.rotateY(dates[finalI].gameObject,90,0.2f).setOnComplete(()=>{
					dates[finalI].GetComponentInChildren<Text>().text = (finalI-startIndex+1)+"";
					dates[finalI].transform.GetChild(2).gameObject.SetActive(false);
					LeanTween.rotateY(dates[finalI].gameObject,0,0.2f);

				});
			}else{
				LeanTween.rotateY(dates[finalI].gameObject,90,0.2f).setOnComplete(()=>{
					// With a 30-day month and startIndex 3, cell 33 shows 1.
					dates[finalI].GetComponentInChildren<Text>().text = (finalI-startIndex-DateTime.DaysInMonth(firstDay.Year,firstDay.Month)+1)+"";
					dates[finalI].transform.GetChild(2).gameObject.SetActive(true);
					LeanTween.rotateY(dates[finalI].gameObject,0,0.2f);
				});
			}
		}

		// The navigation methods step from this value.
		currentTime = time;
	}

	public void ShowPreviousMonth(){
		ShowCalendar(currentTime.AddMonths(-1));
	}

	public void ShowNextMonth(){
		ShowCalendar(currentTime.AddMonths(1));
	}

	public void ShowPreviousYear(){
		ShowCalendar(currentTime.AddYears(-1));
	}

	public void ShowNextYear(){
		ShowCalendar(currentTime.AddYears(1));
	}

	public Action<DateTime,int> OnDateChoosen;
	public void ShowDatePicker(Action<DateTime,int> action,DateTime date){
		OnDateChoosen = action;
		gameObject.SetActive(true);
		ShowCalendar(date);
	}

	public void ChooseDate(Toggle toggle){
		// Toggle names must parse as their grid index. With the first in-month cell at 3, toggle
		// "5" gives day 3, and cells before or after the month give days of the months beside it.
		int i = int.Parse(toggle.name);
		// The offset is read from the markers, which are set only when each cell's first half-turn
		// ends.
		DateTime time = new DateTime(currentTime.Year,currentTime.Month,1,0,0,0).AddDays(i-GetFirstActiveIndex());
		if(OnDateChoosen != null){
			OnDateChoosen(time,0);
			// Cleared so that each ShowDatePicker call fires its callback at most once.
			OnDateChoosen = null;

		}
		gameObject.SetActive(false);
	}

	public void ChooseMonth(){
		DateTime time = new DateTime(currentTime.Year,currentTime.Month,1,0,0,0);
		if(OnDateChoosen != null){
			OnDateChoosen(time,1);
			OnDateChoosen = null;
		}
		gameObject.SetActive(false);
	}

	public void ChooseYear(){
		DateTime time = new DateTime(currentTime.Year,currentTime.Month,1,0,0,0);
		if(OnDateChoosen != null){
			OnDateChoosen(time,2);
			OnDateChoosen = null;
		}
		gameObject.SetActive(false);
	}


	public void ChooseDate(Button button){

	}
		

	/// <summary>
	/// Finds the first cell without the outside-month marker, which is day 1. Returns 0 if every
	/// cell is marked.
	/// </summary>
	int GetFirstActiveIndex(){
		for (int i = 0; i < dates.Length; i++) {
			if(!dates[i].transform.GetChild(2).gameObject.activeSelf)
				return i;
		}
		return 0;
	}

	public void Cancel(){
		gameObject.SetActive(false);
	}
}

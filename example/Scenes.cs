/*
 * Builds each scene's objects in code: named GameObjects that carry the app's scripts, with those
 * scripts' public fields pointed at the objects built beside them. Register puts the builders in
 * Player.scenes under their build indices, and Program loads index 0. Names and parent chains
 * matter, because Commands.Find looks objects up by name path and Commands.Screen prints those
 * paths. Later builders read Dialog.Instance and Loading.Instance instead of making their own, so
 * they lean on what LogIn built.
 */
using ChartAndGraph;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;

/// <summary>
/// The scene builders: each scene holds the app's own scripts, joined as the scripts expect, and
/// only the objects they look up or are wired to. Objects are named after the field that holds
/// them, buttons after the method they call.
/// </summary>
public static class Scenes
{
    /// <summary>Builds every scene of the app under its build index.</summary>
    public static void Register()
    {
        // Program loads index 0 first; in diagnostic mode it puts its own builder there and does
        // not call this.
        Player.scenes[0] = LogIn;
        Player.scenes[1] = MainScreen;
        Player.scenes[2] = PrivateSettings;
    }

    /// <summary>
    /// Parents the object with worldPositionStays false and only then sets the active state, so an
    /// inactive object still gets its name and parent. A null parent gives a root object.
    /// </summary>
    static GameObject Make(string name, Transform parent, bool active = true)
    {
        var go = new GameObject(name);
        if (parent != null) go.transform.SetParent(parent, false);
        go.SetActive(active);
        return go;
    }

    static T Add<T>(string name, Transform parent = null) where T : Component
    {
        return Make(name, parent).AddComponent<T>();
    }

    static Button Button(string name, Transform parent, UnityAction onClick)
    {
        var button = Add<Button>(name, parent);
        button.image = button.gameObject.AddComponent<Image>();
        if (onClick != null) button.onClick.AddListener(onClick);
        return button;
    }

    /// <summary>
    /// The group is set before isOn and the listener is added after it, so the starting value calls
    /// no handler. The handler receives the toggle itself, not the new bool.
    /// </summary>
    static Toggle Toggle(string name, Transform parent, ToggleGroup group, bool isOn, UnityAction<Toggle> onChange)
    {
        var toggle = Add<Toggle>(name, parent);
        if (group != null) toggle.group = group;
        toggle.isOn = isOn;
        toggle.onValueChanged.AddListener(on => onChange(toggle));
        return toggle;
    }

    public static void LogIn()
    {
        Add<SocketManager>("SocketManager");

        var dialog = Add<Dialog>("Dialog");
        // The content starts inactive, so Screen reports the dialog only once something turns it
        // on.
        dialog.dialogContent = Make("dialogContent", dialog.transform, false);
        Transform content = dialog.dialogContent.transform;
        dialog.title = Add<Text>("title", content);
        dialog.message = Add<Text>("message", content);
        dialog.singleButton = Button("singleButton", content, null);
        dialog.buttonGroup = Make("buttonGroup", content);
        dialog.confirmButton = Button("confirmButton", dialog.buttonGroup.transform, null);
        dialog.cancelButton = Button("cancelButton", dialog.buttonGroup.transform, null);

        var loading = Add<Loading>("Loading");
        loading.spinner = Make("spinner", loading.transform);

        var logIn = Add<LogInHandler>("LogInHandler");
        logIn.mUserName = Add<InputField>("mUserName", logIn.transform);
        logIn.mPassword = Add<InputField>("mPassword", logIn.transform);
        logIn.mRememberPassword = Add<Toggle>("mRememberPassword", logIn.transform);
        Button("LogIn", logIn.transform, logIn.LogIn);
        logIn.et = logIn.gameObject.AddComponent<EasyTween>();
        // The settings panel starts inactive. The EasyTween holds it, and the last button of this
        // scene calls its OpenCloseObjectAnimation.
        logIn.et.panel = Make("Setting", logIn.transform, false);
        logIn.mAddress = Add<InputField>("mAddress", logIn.et.panel.transform);
        logIn.mPort = Add<InputField>("mPort", logIn.et.panel.transform);
        Button("SaveSetting", logIn.et.panel.transform, logIn.SaveSetting);
        Button("OpenCloseObjectAnimation", logIn.transform, logIn.et.OpenCloseObjectAnimation);
    }

    /// <summary>
    /// Index i here is the BlockHandler type of section i and pairs with rowCounts[i]; both arrays
    /// hold 13 entries.
    /// </summary>
    static readonly string[] sections =
    {
        "SYSTEM_INFORMATION", "POWER_GENERATED", "WARNING_STATUS", "CURRENT_STATUS", "SETTING_PARAMS",
        "ENERGY_STATUS", "SOLAR_ACCEPTABLE_RANGE", "BATTERY_SETTING", "FLAG_STATUS", "SETTING_RANGE",
        "EXTRA_PARAMS", "UTILITIES", "FUNCTION_STATUS"
    };

    // The largest row index any model writes in each section, plus one.
    static readonly int[] rowCounts = { 11, 4, 0, 17, 13, 8, 4, 14, 9, 9, 12, 9, 7 };

    /// <summary>
    /// A row is a RowCallback with two Text children, rowName and rowValue, which Screen prints as
    /// name | value.
    /// </summary>
    static GameObject Row(string name, Transform parent)
    {
        var row = Add<RowCallback>(name, parent);
        row.gameObject.AddComponent<LayoutElement>();
        row.rowName = Add<Text>("rowName", row.transform);
        row.rowValue = Add<Text>("rowValue", row.transform);
        return row.gameObject;
    }

    public static void MainScreen()
    {
        var sun = Add<SunEnergyHandler>("SunEnergyHandler");
        var tabHandler = Add<TabHandler>("TabHandler");
        var tabContent = Add<HorizontalScrollSnap>("tabContent");
        tabHandler.tab = sun.tabContent = tabContent;
        tabHandler.sunEnergy = sun;
        var tabs = Add<ToggleGroup>("Tabs");
        sun.tabs = new Toggle[4];
        for (int i = 0; i < 4; i++)
        {
            // Makes toggles named 1 to 4 under Tabs, with the first on at start. Each change calls
            // OnTabChange with the toggle.
            sun.tabs[i] = Toggle((i + 1).ToString(), tabs.transform, tabs, i == 0, tabHandler.OnTabChange);
        }
        // The children made under tabContent become the scroll snap's pages 0 to 3 in the order
        // they are made: Status, Analytics, Monitoring and Settings.
        Transform status = Make("Status", tabContent.transform).transform;
        Transform analytics = Make("Analytics", tabContent.transform).transform;
        Make("Monitoring", tabContent.transform);
        Transform settings = Make("Settings", tabContent.transform).transform;

        // Page 0: the status sections.
        var statusHandler = status.gameObject.AddComponent<StatusHandler>();
        statusHandler.titles = new GameObject[sections.Length];
        statusHandler.childHolders = new GameObject[sections.Length];
        Transform titles = Make("titles", status).transform;
        // The row template lives under an inactive root, prefabs, so Screen never prints it. Every
        // BlockHandler gets it as rowPrefab.
        GameObject rowPrefab = Row("row", Make("prefabs", null, false).transform);
        for (int i = 0; i < sections.Length; i++)
        {
            // A title and its holder share the section's name and both start inactive.
            // "Status/CURRENT_STATUS" reaches the holder, because the title's parent is titles.
            statusHandler.titles[i] = Make(sections[i], titles, false);
            statusHandler.childHolders[i] = Make(sections[i], status, false);
            var block = statusHandler.childHolders[i].AddComponent<BlockHandler>();
            block.type = i;
            block.rowPrefab = rowPrefab;
            block.gameObject.AddComponent<LayoutElement>();
            // Rows named 0 upward are made ahead of time per rowCounts: CURRENT_STATUS gets rows 0
            // to 16, and WARNING_STATUS gets none.
            for (int r = 0; r < rowCounts[i]; r++) Row(r.ToString(), block.transform);
        }

        // Page 1: analytics, the calendar and the full-screen container.
        var calendar = Add<CalendarHandler>("calendar");
        sun.calendar = calendar.gameObject;
        calendar.month = Add<Text>("month", calendar.transform);
        calendar.year = Add<Text>("year", calendar.transform);
        calendar.dateGroup = Add<BetterToggleGroup>("Dates", calendar.transform);
        calendar.dateHolder = calendar.dateGroup.transform;
        // Makes date toggles named 0 to 41 in one BetterToggleGroup, each with Label, Checkmark
        // and Outside children.
        for (int i = 0; i < 42; i++)
        {
            var date = Add<Toggle>(i.ToString(), calendar.dateHolder);
            date.group = calendar.dateGroup;
            Add<Text>("Label", date.transform);
            Make("Checkmark", date.transform);
            Make("Outside", date.transform);
        }
        Button("ShowPreviousMonth", calendar.transform, calendar.ShowPreviousMonth);
        Button("ShowNextMonth", calendar.transform, calendar.ShowNextMonth);
        Button("ShowPreviousYear", calendar.transform, calendar.ShowPreviousYear);
        Button("ShowNextYear", calendar.transform, calendar.ShowNextYear);
        Button("ChooseMonth", calendar.transform, calendar.ChooseMonth);
        Button("ChooseYear", calendar.transform, calendar.ChooseYear);
        Button("Cancel", calendar.transform, calendar.Cancel);
        calendar.gameObject.SetActive(false);
        Transform fullScreen = Make("FullScreen", null).transform;

        var types = Add<ToggleGroup>("AnalyticType", analytics);
        // Makes toggles named 6, 7 and 8, with 6 on at start. Each change calls
        // OnChangeAnalyticType with the toggle.
        for (int type = 6; type <= 8; type++)
        {
            Toggle(type.ToString(), types.transform, types, type == 6, sun.OnChangeAnalyticType);
        }
        Graph("VoltageGraph", 0, 0, analytics, fullScreen, sun, calendar, "Điện áp acquy");
        Graph("PowerGraph", 2, 0, analytics, fullScreen, sun, calendar, "Công suất PV", "Công suất PV2", "Tải tức thời");
        GraphDataGenerator bars = Graph("EnergyBars", 1, 2, analytics, fullScreen, sun, calendar);
        // The single group All exists before any value is set, because SetValue on a missing group
        // throws in BarData.
        bars.Bar.DataSource.AddGroup("All");
        bars.BarMaterial = new Material();
        // Each bar label is a Text named barText, under its own object named 0 to 30 inside
        // EnergyBars.
        bars.barText = new Text[31];
        for (int i = 0; i < bars.barText.Length; i++)
        {
            bars.barText[i] = Add<Text>("barText", Make(i.ToString(), bars.transform).transform);
        }

        // Page 3: password change and the way into the private settings.
        sun.oldPassword = Add<InputField>("oldPassword", settings);
        sun.newPassword = Add<InputField>("newPassword", settings);
        Button("ChangePassword", settings, sun.ChangePassword);
        Button("GoToPrivateSetting", settings, sun.GoToPrivateSetting);
    }

    // A line graph with its categories, or the energy bars when none is given, with the
    // GraphHander that feeds it and the ClickHandler that takes it full screen.
    static GraphDataGenerator Graph(string name, int graphType, int handerType, Transform page, Transform fullScreen,
        SunEnergyHandler sun, CalendarHandler calendar, params string[] categories)
    {
        // The chart, GraphHander and ClickHandler share one object. graphType goes to the
        // generator and handerType to the GraphHander, as separate values.
        var generator = Add<GraphDataGenerator>(name, page);
        generator.graphType = graphType;
        // The categories decide the kind of chart: any category name gives a GraphChart with a
        // HorizontalAxis, and none gives a BarChart.
        if (categories.Length > 0)
        {
            generator.Graph = generator.gameObject.AddComponent<GraphChart>();
            generator.gameObject.AddComponent<HorizontalAxis>();
            foreach (string category in categories) generator.Graph.DataSource.AddCategory(category);
        }
        else
        {
            generator.Bar = generator.gameObject.AddComponent<BarChart>();
        }
        var hander = generator.gameObject.AddComponent<GraphHander>();
        hander.graphType = handerType;
        // Line graphs set graphGen and the bars set pgGen; the other field stays unset.
        if (categories.Length > 0) hander.graphGen = generator;
        else hander.pgGen = generator;
        // Loading.Instance is read when MainScreen runs, and this builder makes no Loading of its
        // own.
        hander.loading = Loading.Instance;
        hander.calendar = calendar;
        hander.sunHandler = sun;
        hander.graphDate = Add<Text>("graphDate", generator.transform);
        // ChooseDate gets 0 for a line graph and 1 for the bars. Every graph has a button named
        // ChooseDate, so Find needs a path such as VoltageGraph/ChooseDate.
        Button("ChooseDate", generator.transform, () => hander.ChooseDate(categories.Length > 0 ? 0 : 1));
        var click = generator.gameObject.AddComponent<ClickHandler>();
        click.graph = generator.gameObject;
        click.oldParent = page;
        click.newParent = fullScreen;
        return generator;
    }

    public static void PrivateSettings()
    {
        var setting = Add<PrivateSetting>("PrivateSetting");
        setting.dialog = Dialog.Instance;
        setting.loading = Loading.Instance;
        Transform power = Make("OnPowerSupplyChange", setting.transform).transform;
        Transform solar = Make("OnSolarEnergyDistributionChanged", setting.transform).transform;
        Transform battery = Make("OnBatteryTypeChanged", setting.transform).transform;
        // Each button is named after the argument it passes and sits under a parent named after
        // the handler, so OnPowerSupplyChange/1 calls OnPowerSupplyChange("1"). A foreach variable
        // is fresh on each pass, so every lambda keeps its own command.
        foreach (string command in new[] { "0", "1" }) Button(command, power, () => setting.OnPowerSupplyChange(command));
        foreach (string command in new[] { "00", "01", "02" }) Button(command, solar, () => setting.OnSolarEnergyDistributionChanged(command));
        for (int index = 0; index < 3; index++)
        {
            // A for loop shares index across passes, so it is copied here; without the copy every
            // button would pass 3.
            int type = index;
            Button(type.ToString(), battery, () => setting.OnBatteryTypeChanged(type));
        }
        // The command is the parent's name followed by the button's.
        Transform energy = Make("1,1,0,1,0,1,", Make("OnEnergyDistributionChanged", setting.transform).transform).transform;
        foreach (string flag in new[] { "0", "1" })
        {
            // Declared before it is assigned so the lambda can name the button being made. It is
            // read only at click time, after the assignment.
            Button button = null;
            button = Button(flag, energy, () => setting.OnEnergyDistributionChanged(button));
        }

        Transform rows = Make("SettingRows", null).transform;
        for (int i = 0; i < SettingCommand.settingCommands.Count; i++)
        {
            var row = Add<SettingRow>(i.ToString(), rows);
            row.button = Button("button", row.transform, null);
            Add<Text>("Text", row.button.transform);
            // SendMessage calls ScrollCellIndex on the row's scripts with the row's index, once,
            // while the scene is built.
            row.gameObject.SendMessage("ScrollCellIndex", i);
        }
    }

    /// <summary>A scene holding Test, pointed at the given gateway.</summary>
    public static void Diagnostic(string host, int port)
    {
        var test = Add<Test>("Test");
        test.host = host;
        test.port = port;
    }
}

// Stand-in for the inverter gateway server (which commands the inverters and cannot be had here).
// Answers the app's 103-byte requests with records filled from a JSON file (see inverter.json).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text.Json;
using System.Threading;

public class GatewayServer
{
    const string Format = "yyyy-MM-dd HH:mm:ss";
    // Each model's records (1 to 5), as SocketManager reads them.
    static readonly Type[] Data = { null, typeof(Struct._ISV1_data), typeof(Struct._ISV2_data), typeof(Struct._ISV2_data), typeof(Struct._ISV4_data), typeof(Struct._ISV5_data) };
    static readonly Type[] Avg = { null, typeof(Struct._ISV1_avg_current_status), typeof(Struct._ISV2_avg_current_status), typeof(Struct._ISV2_avg_current_status), typeof(Struct._ISV4_avg_current_status), typeof(Struct._ISV5_avg_current_status) };
    static readonly Type[] Generated = { null, typeof(Struct._ISV1_pg_data), typeof(Struct._ISV2_pg_data), typeof(Struct._ISV2_pg_data), typeof(Struct._ISV1_pg_data), typeof(Struct._ISV5_pg_data) };
    readonly object gate = new object();
    readonly List<TcpClient> clients = new List<TcpClient>();
    readonly TextWriter output;
    readonly JsonElement root;
    readonly int model, firmware;
    readonly string user;
    string password;
    TcpListener listener;

    public int Port { get; private set; }

    public GatewayServer(int port, string file, TextWriter output)
    {
        this.output = output;
        Port = port;
        using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(file), new JsonDocumentOptions { CommentHandling = JsonCommentHandling.Skip }))
            root = doc.RootElement.Clone();
        model = root.GetProperty("model").GetInt32();
        firmware = root.GetProperty("firmware").GetInt32();
        user = root.GetProperty("user").GetString();
        password = root.GetProperty("password").GetString();
    }

    public void Start()
    {
        listener = new TcpListener(IPAddress.Loopback, Port);
        listener.Start();
        Port = ((IPEndPoint)listener.LocalEndpoint).Port;
        new Thread(() =>
        {
            try
            {
                while (true)
                {
                    TcpClient client = listener.AcceptTcpClient();
                    lock (gate) clients.Add(client);
                    new Thread(() => Serve(client)) { IsBackground = true }.Start();
                }
            }
            catch (Exception) { }
        }) { IsBackground = true }.Start();
    }

    public void Stop()
    {
        listener.Stop();
        lock (gate)
        {
            foreach (TcpClient c in clients) c.Close();
            clients.Clear();
        }
    }

    void Serve(TcpClient client)
    {
        bool loggedIn = false;
        try
        {
            NetworkStream stream = client.GetStream();
            byte[] buf = new byte[103];
            while (true)
            {
                for (int got = 0; got < buf.Length; )
                {
                    int n = stream.Read(buf, got, buf.Length - got);
                    if (n == 0) return;
                    got += n;
                }
                var req = (Struct._message_request_header)FromBytes(buf, typeof(Struct._message_request_header));
                lock (gate) { output.WriteLine(req.msg_id + " " + req.str1); output.Flush(); }
                byte[] reply = Answer(req, ref loggedIn);
                stream.Write(reply, 0, reply.Length);
            }
        }
        catch (Exception) { }
        finally
        {
            lock (gate) clients.Remove(client);
            client.Close();
        }
    }

    byte[] Answer(Struct._message_request_header req, ref bool loggedIn)
    {
        Struct._message_return_header head = new Struct._message_return_header { msg_id = req.msg_id, msg_status = 17 };
        List<object> records = new List<object>();
        string str1 = req.str1 ?? "";
        DateTime when;
        if (!DateTime.TryParseExact(str1, Format, CultureInfo.InvariantCulture, DateTimeStyles.None, out when)) when = DateTime.Now;
        if (req.msg_id == 3)
        {
            lock (gate) loggedIn = str1 == user && (req.str2 ?? "") == password;
            if (loggedIn) { head.error_code = (byte)model; head.msg_num = (ushort)firmware; }
            else { head.msg_status = 0; head.error_code = 2; }
        }
        else if (!loggedIn) { head.msg_status = 0; head.error_code = 1; }
        else if (req.msg_id == 2)
        {
            JsonElement status;
            if (root.TryGetProperty("status", out status)) records.Add(Fill(Data[model], status));
            else { head.msg_status = 0; head.error_code = 10; }
        }
        else if (req.msg_id >= 6 && req.msg_id <= 10)
        {
            Type t = req.msg_id <= 8 ? Avg[model] : Generated[model];
            bool yearly = req.msg_id == 8 || req.msg_id == 10;
            // 7 and 9 give one record a day, 8 and 10 one a month, from the readings of that day or month.
            var periods = new SortedDictionary<DateTime, List<JsonElement>>();
            JsonElement list;
            if (root.TryGetProperty(req.msg_id <= 8 ? "history" : "generated", out list))
                foreach (JsonElement e in list.EnumerateArray())
                {
                    DateTime d = DateTime.ParseExact(e.GetProperty("date_time").GetString(), Format, CultureInfo.InvariantCulture);
                    bool same = d.Year == when.Year
                        && (yearly || d.Month == when.Month)
                        && (req.msg_id != 6 || d.Day == when.Day);
                    if (!same) continue;
                    if (req.msg_id == 6) { records.Add(Fill(t, e)); continue; }
                    DateTime start = yearly ? new DateTime(d.Year, d.Month, 1) : d.Date;
                    if (!periods.ContainsKey(start)) periods[start] = new List<JsonElement>();
                    periods[start].Add(e);
                }
            foreach (var period in periods) records.Add(Fill(t, Combine(period.Key, period.Value, req.msg_id >= 9)));
            head.msg_num = (ushort)records.Count;
        }
        else if (req.msg_id == 11)
        {
            JsonElement refuse;
            if (root.TryGetProperty("refuse", out refuse))
                foreach (JsonElement r in refuse.EnumerateArray())
                    if (r.GetString() == str1) { head.msg_status = 0; head.error_code = 1; }
        }
        else if (req.msg_id == 12) { lock (gate) password = str1; }
        else if (req.msg_id == 13)
        {
            JsonElement peak;
            root.TryGetProperty("day_peak", out peak);
            records.Add(Fill(typeof(Struct._ISV5_day_peak), peak));
        }
        else if (req.msg_id != 5) { head.msg_status = 0; head.error_code = 0; }

        List<byte> bytes = new List<byte>(Utils.GetBytesFromStruct(head));
        foreach (object r in records) bytes.AddRange(Utils.GetBytesFromStruct(r));
        return bytes.ToArray();
    }

    // One record for a day or month: date_time its start at 00:00:00, each number the sum of the
    // readings (energy) or their rounded average; other fields as the last reading has them.
    static JsonElement Combine(DateTime start, List<JsonElement> readings, bool sum)
    {
        var values = new Dictionary<string, object>();
        foreach (JsonElement e in readings)
            foreach (JsonProperty p in e.EnumerateObject())
            {
                object before;
                values.TryGetValue(p.Name, out before);
                values[p.Name] = p.Value.ValueKind == JsonValueKind.Number ? (before as double? ?? 0) + p.Value.GetDouble() : (object)p.Value;
            }
        foreach (string key in new List<string>(values.Keys))
            if (values[key] is double && !sum) values[key] = Math.Round((double)values[key] / readings.Count, MidpointRounding.AwayFromZero);
        values["date_time"] = start.ToString(Format, CultureInfo.InvariantCulture);
        return JsonSerializer.SerializeToElement(values);
    }

    // Builds a boxed T and sets every "a.b.c" path named in obj; unnamed fields stay 0 / empty.
    static object Fill(Type t, JsonElement obj)
    {
        object box = Activator.CreateInstance(t);
        if (obj.ValueKind == JsonValueKind.Object)
            foreach (JsonProperty p in obj.EnumerateObject()) box = Set(box, p.Name.Split('.'), 0, p.Value);
        return box;
    }

    // Returns box (or a copy of it) with path[i..] set to value.
    static object Set(object box, string[] path, int i, JsonElement value)
    {
        Type t = box.GetType();
        FieldInfo f = t.GetField(path[i]);
        if (i < path.Length - 1)
        {
            f.SetValue(box, Set(f.GetValue(box), path, i + 1, value));
            return box;
        }
        string s = value.ValueKind == JsonValueKind.String ? value.GetString() : value.GetRawText();
        object v = Convert.ChangeType(s, f.FieldType, CultureInfo.InvariantCulture);
        if (f.FieldType == typeof(string)) { f.SetValue(box, v); return box; }
        // FieldInfo.GetValue/SetValue on a misaligned number in a Pack = 1 struct crashes the
        // runtime on arm64 (SIGBUS), so numbers are patched into the marshalled bytes instead.
        byte[] raw = Utils.GetBytesFromStruct(box);
        Array.Copy(BitConverter.GetBytes(Convert.ToInt64(v)), 0, raw, (int)Marshal.OffsetOf(t, f.Name), Marshal.SizeOf(f.FieldType));
        return FromBytes(raw, t);
    }

    static object FromBytes(byte[] bytes, Type t)
    {
        GCHandle h = GCHandle.Alloc(bytes, GCHandleType.Pinned);
        try { return Marshal.PtrToStructure(h.AddrOfPinnedObject(), t); }
        finally { h.Free(); }
    }
}

/*
 * Two seconds after start, a background thread logs in to the inverter gateway over TCP. If the
 * login header comes back with status 17, it polls the hourly average status once a second for
 * 1000 rounds, decoding each returned record into isv1_vecs. Header and record sizes come from
 * TestISM.DataStruct, and every read goes through Utils.ReadAll. Any exception is logged and the
 * socket is closed.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Threading;
using UnityEngine;

public class Test : MonoBehaviour
{
    /// <summary>
    /// Byte sizes of the request header, the return header and one record, filled in at the start
    /// of each GetData run.
    /// </summary>
    private static int req_size;
    private static int return_size;
    private static int isv1_avg_cs_size;
    public string host = "inverter-gateway.example";
    public int port = 5001;

    void Start() {
        Invoke("StartGetData", 2f);
    }

    void Update() {
        
    }

    private void StartGetData() {
        Loom.RunAsync(() => {
            GetData();
        });
    }

    private void GetData() {
        TestISM.DataStruct dataStruct = new TestISM.DataStruct();
        TestISM.DataStruct._message_request_header request_header;
        request_header = new TestISM.DataStruct._message_request_header();

        req_size = dataStruct.MsgReqHeaderSize();
        return_size = dataStruct.MsgReturnHeaderSize();
        isv1_avg_cs_size = dataStruct.ISV1AvgCSSize();

        // The static list is cleared per run, then keeps growing across all polling rounds.
        isv1_vecs.Clear();

        TcpClient clientSocket = new TcpClient();
        try {
            clientSocket.Connect(host, port);
            Stream networkStream = clientSocket.GetStream();
            Console.WriteLine("Connected to inverter gateway Server.");

            request_header.msg_id = Define.COMMAND_LOG_IN;
            request_header.str1 = "admin";
            request_header.str2 = "<PASSWORD>";

            byte[] req_bytes = dataStruct.MsgReqHeaderGetBytes(request_header);

            // Only the first req_size bytes of the serialized header are sent.
            networkStream.Write(req_bytes, 0, req_size);

            byte[] return_bytes = new byte[return_size];
            int bytes_recv = Utils.ReadAll(networkStream, return_bytes);
            // A short header read, where the stream ended, ends the run.
            if (bytes_recv == return_size) {
                TestISM.DataStruct._message_return_header return_header = dataStruct.MsgReturnHeaderFromBytes(return_bytes);

                if (return_header.msg_status == 17) {
                    // The same request header is reused, with msg_id switched from log-in to the
                    // hourly status command.
                    for (int i = 0; i < 1000; i++) {
                        request_header.msg_id = Define.COMMAND_GET_AVG_STATUS_HOURLY;

                        req_bytes = dataStruct.MsgReqHeaderGetBytes(request_header);
                        networkStream.Write(req_bytes, 0, req_size);

                        return_bytes = new byte[return_size];
                        bytes_recv = Utils.ReadAll(networkStream, return_bytes);

                        if (bytes_recv == return_size) {
                            return_header = dataStruct.MsgReturnHeaderFromBytes(return_bytes);
                            if (return_header.msg_status == 17) {
                                byte[] bytesTmp = new byte[isv1_avg_cs_size];

                                // msg_num records follow the header, each isv1_avg_cs_size bytes
                                // long. A record cut short, where the stream ended, stops record
                                // reading for this round.
                                for (int j = 0; j < return_header.msg_num; j++) {
                                    // A full buffer means a whole record was read, because ReadAll
                                    // returns fewer bytes only when the stream ends.
                                    if (Utils.ReadAll(networkStream, bytesTmp) < isv1_avg_cs_size) {
                                        break;
                                    }

                                    TestISM.DataStruct._ISV1_avg_current_status isv1_vec = dataStruct.ISV1AvgCSFromBytes(bytesTmp);
                                    isv1_vecs.Add(isv1_vec);
                                    // Only records whose date_time lacks the given day string are
                                    // logged.
                                    if (!isv1_vec.date_time.Contains("2017-09-15")) {
                                        Debug.Log(isv1_vec.date_time);
                                    }
                                }

                                Debug.Log(". ");
                            }
                        }
                        // About 1 second between rounds, so 1000 rounds take at least 1000
                        // seconds.
                        Thread.Sleep(1000);
                    }
                }
            }
            
            networkStream.Close();
            clientSocket.Close();
        }
        catch (Exception exep) {
            Debug.Log("Error: " + exep);
            clientSocket.Close();
        }
    }

    private static List<TestISM.DataStruct._ISV1_avg_current_status> isv1_vecs = new List<TestISM.DataStruct._ISV1_avg_current_status>();
}

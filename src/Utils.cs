/*
 * Static helpers: marshal structs to bytes, read a stream until a buffer is full, format byte
 * arrays, load scenes with a callback or a doorway transition, and snap DateTime values to an
 * interval.
 */
using UnityEngine;
using System;
using System.Collections;
using UnityEngine.SceneManagement;
using System.Text;
using System.IO;
using Prime31.TransitionKit;
using System.Runtime.InteropServices;

public class Utils : MonoBehaviour {
    public Utils() { }

    public static byte[] GetBytesFromStruct(object structObject) {
        // The size and bytes follow the marshaled layout, not the managed one.
        int rawsize = Marshal.SizeOf(structObject);
        byte[] rawdatas = new byte[rawsize];

        IntPtr buffer = Marshal.AllocHGlobal(rawsize);

        Marshal.StructureToPtr(structObject, buffer, false);
        // The struct is marshaled into unmanaged memory and copied back into a managed array
        // before the memory is freed.
        Marshal.Copy(buffer, rawdatas, 0, rawsize);
        Marshal.FreeHGlobal(buffer);

        return rawdatas;
    }

    /// <summary>
    /// Reads until the buffer is full or the stream ends, since one Read may return only part of
    /// what was sent. Returns the number of bytes read.
    /// </summary>
    public static int ReadAll(Stream stream, byte[] buffer) {
        int offset = 0, count;
        while (offset < buffer.Length && (count = stream.Read(buffer, offset, buffer.Length - offset)) > 0) {
            offset += count;
        }
        return offset;
    }

    public static string GetArrayString(byte[] array) {
        StringBuilder stringBuilder = new StringBuilder("{ ");
        foreach (byte b in array) {
            // Every element gets a trailing ", ", so {1, 2} becomes "{ 1, 2,  }".
            stringBuilder.Append(b + ", ");
        }
        stringBuilder.Append(" }");
        return stringBuilder.ToString();
    }

    public static IEnumerator LoadScene(string sceneName, Action action) {
        AsyncOperation async = SceneManager.LoadSceneAsync(sceneName, LoadSceneMode.Single);
        async.allowSceneActivation = false;
        // Unity holds progress at 0.9 while activation is disallowed, so this waits until loading
        // is done. The action then runs before the scene activates.
        while (async.progress <= 0.89f) {
            yield return null;
        }
        action();
        async.allowSceneActivation = true;
    }
    public static void GoToScene(int index) {
        var t = new DoorwayTransition {
            nextScene = index,
            duration = 0.5f,
            perspective = 0f,
            depth = 0f,
            runEffectInReverse = false
        };

        TransitionKit.instance.transitionWithDelegate(t);
    }

    public static void BackToScene(int index) {
        // Same half-second doorway transition as GoToScene, but played in reverse.
        var t = new DoorwayTransition {
            nextScene = index,
            duration = 0.5f,
            perspective = 0f,
            runEffectInReverse = true
        };
        TransitionKit.instance.transitionWithDelegate(t);
    }

    public static DateTime Ceiling(DateTime dateTime, TimeSpan interval) {
        // Rounds up to the next interval multiple; for example, 10:07 with 15 minutes gives a
        // remainder of 7 and adds 8 to reach 10:15. Exact multiples are unchanged, and a zero
        // interval throws DivideByZeroException.
        long modTicks = dateTime.Ticks % interval.Ticks;
        return modTicks == 0 ? dateTime : dateTime.AddTicks(interval.Ticks - modTicks);
    }

    public static DateTime Round(DateTime dateTime, TimeSpan interval) {
        // The half interval rounds up for odd tick counts. With 15 minutes, 10:07 gets -7 minutes
        // and gives 10:00, while 10:08 gets +7 and gives 10:15.
        var halfIntervalTicks = ((interval.Ticks + 1) >> 1);
        return dateTime.AddTicks(halfIntervalTicks - ((dateTime.Ticks + halfIntervalTicks) % interval.Ticks));
    }
}

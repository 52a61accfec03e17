/*
 * Hosts the persistent MonoBehaviour that drives per-frame analysis, uploads objects to the server
 * and holds back application quit until those uploads end. TransmitData raises a pending-response
 * counter and starts UploadData, which turns the object into JSON, optionally gzips it and POSTs
 * it with API-key headers; each return path of UploadData lowers that counter once. IsTransmitting
 * reads the counter, and both Update (for queued self-destruction) and OnApplicationQuit use it to
 * decide when to tear down or call Application.Quit. During an editor quit the work runs on the
 * main thread, and the upload is polled with a fixed timeout instead of being yielded on.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using CielaSpike;

namespace ObdaDex.Misc
{
    /// <summary>
    /// This script simply exists to run certain elements as Coroutines or update cycles.
    /// </summary>
    public class Eltalin_Mono : MonoBehaviour
    {
        /// <summary>
        /// Single live instance; set by Initialize and cleared in Update just before a queued
        /// destruction runs.
        /// </summary>
        public static Eltalin_Mono _Instance;

        /// <summary>
        /// Uploads started but not finished: incremented in TransmitData and decremented once on
        /// each return path of UploadData, so it returns to 0 when all are done.
        /// </summary>
        [HideInInspector] internal int _numberOfResponsesWaitingFor = 0;
        [HideInInspector] internal bool _queuedDestruction = false;
        /// <summary>
        /// Seconds the editor-quit path waits for a request, polled in 100 ms steps, which gives 35
        /// checks.
        /// </summary>
        private const float _timeoutWhenQuitting = 3.5f;
        /// <summary>
        /// Set by the first OnApplicationQuit; once set, later quit requests skip the session
        /// submit, and Update calls Quit when a queued destruction completes.
        /// </summary>
        private bool _hasTriggeredQuit = false;
        /// <summary>
        /// True only between a delayed first quit and the Quit call, which clears it so the
        /// OnApplicationQuit raised by Application.Quit does not cancel again.
        /// </summary>
        private bool _isDelayingQuit = false;
        /// <summary>
        /// Seconds before the delayed Quit fires, even if uploads are still pending.
        /// </summary>
        private const float _maxDelayedQuitTime = 4f;

        /// <summary>
        /// A second instance destroys its own GameObject and leaves the existing _Instance in
        /// place; the first instance survives scene loads.
        /// </summary>
        internal void Initialize()
        {
            //Ensure only one instance of this script exist
            if (_Instance != null)
            {
                DestroySelf();
                return;
            }

            //Track Instance of this script
            _Instance = this;
            DontDestroyOnLoad(gameObject);
        }

        internal void Update()
        {
            // Runs moment analysis every frame while a session is in progress.
            if (Eltalin.IsActive())
            {
                Eltalin.Analyze();
            }

            // Destruction waits until the pending-upload counter reaches 0; if quit was already
            // requested it is completed here, and Quit cancels any pending delayed Invoke.
            if (_queuedDestruction && !IsTransmitting())
            {
                //Execute Quit command
                if (_hasTriggeredQuit)
                {
                    Quit();
                }

                _Instance = null;
                DestroySelf();
            }
        }

        public void TransmitData(object objectToTransmit, string endpoint, string token, bool compressData, bool isQuittingFromEditor)
        {
            // The counter goes up before the coroutine starts, so IsTransmitting is already true
            // even if the coroutine ends on its first step.
            _numberOfResponsesWaitingFor++;
            StartCoroutine(UploadData(objectToTransmit, endpoint, token, compressData, isQuittingFromEditor));
        }

        /// <summary>
        /// Send object to server by simple rest API
        /// </summary>
        private IEnumerator UploadData(object objectToTransmit, string endpoint, string token, bool compressData, bool isQuittingFromEditor)
        {
            // A null object is dropped without a request but still balances the counter.
            if (objectToTransmit == null)
            {
                _numberOfResponsesWaitingFor -= 1;
                yield break;
            }

            //Convert object to json
            string json = string.Empty;
            // StartCoroutine runs ConvertToJson up to its first yield before returning, and that
            // coroutine sets the result before yielding, so json is filled synchronously on this
            // path.
            if (isQuittingFromEditor)
            {
                //We can't use Threads when quitting, because Unity will crash!
                StartCoroutine(ConvertToJson((string result) =>
                {
                    json = result;
                }, objectToTransmit));
            }
            else
            {
                //Threading! - Not available in WebGL
                Task jsonTask;
                // StartCoroutineAsync runs the conversion on a background thread; waiting on
                // jsonTask ensures json is assigned before it is checked below.
                this.StartCoroutineAsync(ConvertToJson((string result) =>
                {
                    json = result;
                }, objectToTransmit), out jsonTask);
                yield return StartCoroutine(jsonTask.Wait());
            }

            // Empty serializer output ends the upload without a request.
            if (string.IsNullOrEmpty(json))
            {
                _numberOfResponsesWaitingFor -= 1;
                yield break;
            }

            //Compress converted json
            byte[] bytesToSend = null;
            if (compressData)
            {
                if (isQuittingFromEditor)
                {
                    //Not using Threads
                    StartCoroutine(CompressStringToFile(json, (byte[] result) =>
                    {
                        bytesToSend = result;
                    }));
                }
                else
                {
                    //Using Threads
                    Task gzipTask;
                    this.StartCoroutineAsync(CompressStringToFile(json, (byte[] result) =>
                    {
                        bytesToSend = result;
                    }), out gzipTask);
                    yield return StartCoroutine(gzipTask.Wait());
                }
            }
            else
            {
                //Convert to readable bytestream
                UTF8Encoding encoding = new UTF8Encoding();
                bytesToSend = encoding.GetBytes(json);
            }



            //WRITE HEADERS
            Dictionary<string, string> headers = new Dictionary<string, string>();
            headers.Add("Content-Type", "application/json");
            if (compressData)
            {
                // Sent only when the body was gzipped.
                headers.Add("Content-Encoding", "application/gzip");
            }
            headers.Add("x-api-key", token);


            //Send of POST request to the REST API server
            WWW www = new WWW(Resources.Load<Eltalin_Settings>("Eltalin_Settings").UploadURL + endpoint, bytesToSend, headers);

            if (isQuittingFromEditor)
            {
                //quitting - To avoid Unity freezing when quitting from Editor, we wait 3.5 seconds before continue
                bool uploadDone = false;
                for (int i = 0; i < _timeoutWhenQuitting * 10; i++)
                {
                    if (www.isDone)
                    {
                        uploadDone = true;
                        break;
                    }
                    else
                    {
                        System.Threading.Thread.Sleep(100);
                    }
                }
                if (!uploadDone)
                {
                    // On timeout the counter is still decremented, so IsTransmitting can fall to
                    // false.
                    _numberOfResponsesWaitingFor--;
                    Eltalin_Logger.LogToConsole("Timeout. Couldn't sent data in time before force quit (Editor only)");
                    yield break;
                }
            }
            else
            {
                //In play
                yield return www;
            }


            //Write response from server
            if (!string.IsNullOrEmpty(www.error))
            {
                Eltalin_Logger.LogToConsole("Error Uploading data to server: " + www.error);
            }
            else if (www.responseHeaders.ContainsKey("STATUS"))
            {
                // Strips trailing 's' characters for the log label, e.g. endpoint "sessions" is
                // logged as "session".
                string endpointType = endpoint.TrimEnd('s');
                Eltalin_Logger.LogToConsole(www.responseHeaders["STATUS"] + " (" + endpointType + ")");
            }

            //END OF RUN
            _numberOfResponsesWaitingFor--;
        }

        /// <summary>
        /// Serializes without pretty printing and passes the string to the callback before the
        /// coroutine ends; it yields nothing, so it finishes on its first step.
        /// </summary>
        private IEnumerator ConvertToJson(System.Action<string> result, object objectToConvert)
        {
            string json = JsonUtility.ToJson(objectToConvert, false);
            result(json);
            yield break;
        }

        private IEnumerator CompressStringToFile(string json, Action<byte[]> result)
        {
            byte[] byteArray = System.Text.Encoding.UTF8.GetBytes(json);
            using (var memoryStream = new MemoryStream())
            {
                // leaveOpen true keeps memoryStream usable after gzipStream is disposed, and
                // disposing first flushes the gzip trailer, so ToArray holds the complete archive.
                using (var gzipStream = new GZipStream(memoryStream, System.IO.Compression.CompressionMode.Compress, true))
                    gzipStream.Write(byteArray, 0, byteArray.Length);
                result(memoryStream.ToArray());
            }
            yield break;
        }

        public bool IsTransmitting()
        {
            if (_numberOfResponsesWaitingFor > 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Self destruct
        /// </summary>
        public void QueueSelfDestruction()
        {
            _queuedDestruction = true;
        }
        /// <summary>
        /// Uses deferred Destroy in play mode and DestroyImmediate outside it.
        /// </summary>
        private void DestroySelf()
        {
            if (Application.isPlaying)
            {
                Destroy(gameObject);
                Destroy(this);
            }
            else
            {
                DestroyImmediate(gameObject);
                DestroyImmediate(this);
            }
        }

        /// <summary>
        /// Quit the game with some good presentation to the user
        /// </summary>
        private void Quit()
        {
            // CancelInvoke drops a pending delayed Quit so it cannot fire again; clearing
            // _isDelayingQuit makes the OnApplicationQuit raised by Application.Quit return
            // without cancelling.
            CancelInvoke();
            _isDelayingQuit = false;
            Application.Quit();
        }

        /// <summary>
        /// Two-stage quit: the first call submits the session and, if uploads are pending, cancels
        /// the quit and schedules Quit after _maxDelayedQuitTime. A further quit request during
        /// that delay is cancelled again while uploads remain. Once Quit has cleared
        /// _isDelayingQuit, neither branch applies and the quit proceeds.
        /// </summary>
        private void OnApplicationQuit()
        {
            //Check if currently quitting
            if (_hasTriggeredQuit && _isDelayingQuit)
            {
                //Check if still transmitting data
                bool isTransmitting = IsTransmitting();
                if (isTransmitting)
                {
                    //Wait before continue transmitting
                    Application.CancelQuit();
                }
                //ok then
                return;
            }


            //First call of Quitting
            if (!_hasTriggeredQuit)
            {
                _hasTriggeredQuit = true;

                //Write data to Eltalin
                Eltalin.SubmitSession();

                //Check if data transmitting is transmitting while quitting
                bool isTransmitting = IsTransmitting();
                if (isTransmitting)
                {
                    //Wait with quitting
                    _isDelayingQuit = true;
                    Application.CancelQuit();

                    //Executing delayed Quit
                    Invoke("Quit", _maxDelayedQuitTime);
                }
                else
                {
                    //Ready to quit
                    Quit();
                }
            }
        }
    }
}

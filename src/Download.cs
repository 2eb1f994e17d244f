/*
 * Downloads the file named by MyVideoName from VIDEO_URL into FILE_PATH while updating a progress
 * bar and size text. Start sends a blocking HEAD request to learn Content-Length and creates the
 * folder if needed. Only a known length starts the DownloadSet coroutine; an unknown length or a
 * WebException opens the missing-file alert instead. DownloadSet streams to disk, widens the bar
 * by downloadProgress each frame, and deletes the partial file on error.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Net;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

public class Download : MonoBehaviour
{
    public Text progressText;
    public GameObject progressBar;

    public Alert01 alert;

    private string directory;
    private string downFileTotalByte;
    private long totalLength;

    private RectTransform rectProgressBar;
    private float fullProgressBarSize;

    private void Start()
    {
        rectProgressBar = progressBar.gameObject.GetComponent<RectTransform>();

        directory = AppInfo.Instance.FILE_PATH;

        string fileName = AppInfo.Instance.MyVideoName;

        string url = AppInfo.Instance.VIDEO_URL + fileName;

        WebRequest headRequest = WebRequest.Create(new System.Uri(url));
        headRequest.Method = "HEAD";

        // The full width is read before collapsing the bar to zero and scales every later progress
        // value.
        fullProgressBarSize = rectProgressBar.rect.width;
        rectProgressBar.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, 0);

        
        if (!System.IO.Directory.Exists(directory))
        {
            System.IO.Directory.CreateDirectory(directory);
        }


        try
        {
            using (WebResponse response = headRequest.GetResponse())
            {
                // 해당 url의 파일크기를 구한다.
                totalLength = response.ContentLength;


                // ContentLength is -1 when the response carries no length header.
                if (totalLength != -1)
                {
                    downFileTotalByte = GetSize(totalLength, 2);
                    progressText.text = "0Byte / " + downFileTotalByte;
                    StartCoroutine(DownloadSet(url, fileName));
                }
                else
                {
                    alert.Open("파일이 존재하지 않습니다.");
                }
            }
        }
        catch (WebException)
        {
            alert.Open("파일이 존재하지 않습니다.");
        }
    }

    IEnumerator DownloadSet(string _url, string _filename)
    {
        string destinationPath = Path.Combine(directory, _filename);
        UnityWebRequest uwr = new UnityWebRequest(_url, UnityWebRequest.kHttpVerbGET);
        uwr.downloadHandler = new DownloadHandlerFile(destinationPath);
        uwr.SendWebRequest();

        // Checked once per frame; e.g. a bar 600 wide at progress 0.25 is set to 150.
        while (!uwr.isDone)
        {
            yield return null;
            float progress = uwr.downloadProgress; //0~1
            float barSize = fullProgressBarSize * progress;

            rectProgressBar.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, barSize);

            string downloadedSize = GetSize((long)uwr.downloadedBytes, 2);
            progressText.text = downloadedSize + " / " + downFileTotalByte;

        }

        if (uwr.isNetworkError || uwr.isHttpError)
        {
            Debug.LogError(uwr.error);
            File.Delete(destinationPath);
            alert.Open("다운로드에 실패했습니다.");
        }
        else
        {
            // Sets the full bar and total text explicitly, since the loop exits before the last
            // frame's progress is drawn.
            rectProgressBar.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, fullProgressBarSize);
            progressText.text = downFileTotalByte + " / " + downFileTotalByte;
            alert.Open("다운로드가 완료되었습니다.");
        }

        uwr.Dispose();
    }

    /// <summary>
    /// Divides by 1024 while the value exceeds 1024 and picks the unit from the number of
    /// divisions; e.g. 1536000 bytes becomes 1500, then 1.46484375, giving "1.46MB" with decimals
    /// 2. Exactly 1024 stays "1024Byte", and plain byte counts print as whole numbers.
    /// </summary>
    string GetSize(long byteCount, int decimals)
    {
        int DSize = 0;

        double drv = byteCount;

        string DSData = "Byte";

        while (drv > 1024)
        {
            drv = drv / 1024;
            DSize++;
        }

        if (DSize == 1)
            DSData = "KB";
        else if (DSize == 2)
            DSData = "MB";
        else if (DSize == 3)
            DSData = "GB";
        else if (DSize == 4)
            DSData = "TB";

        string returnString;

        if (DSize != 0)
        {

            // Decimals other than 1 to 3 fall to Convert.ToInt32, which rounds half to even.
            if (decimals == 1)
                returnString = string.Format("{0:F1}{1}", drv, DSData);
            else if (decimals == 2)
                returnString = string.Format("{0:F2}{1}", drv, DSData);
            else if (decimals == 3)
                returnString = string.Format("{0:F3}{1}", drv, DSData);
            else
                returnString = string.Format("{0}{1}", Convert.ToInt32(drv), DSData);
        }
        else
        {
            returnString = string.Format("{0}{1}", Convert.ToInt32(drv), DSData);
        }

        return returnString;
    }
}

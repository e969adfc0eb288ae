/*
 * Detects an audio file's container format by reading its first 32 bytes rather than trusting its
 * extension. The IAudioMedia and Uri overloads both pass their URL's local path to the string
 * overload. Only M4A and MP3 are recognised, and anything else returns Unknown. Errors from
 * opening the file propagate to the caller.
 */
using System;
using System.IO;

namespace tordaVel.Player.Models
{
    public static class IAudioMediaExtensions
    {
        public static AudioContainerFormat GetFormat(this IAudioMedia audioMedia)
        {
            return GetFormat(audioMedia.URL);
        }

        public static AudioContainerFormat GetFormat(Uri fileURL)
        {
            return GetFormat(fileURL.LocalPath);
        }

        public static AudioContainerFormat GetFormat(string filePath)
        {
            // The buffer starts zeroed, so a file shorter than 32 bytes leaves its tail at zero,
            // no signature matches and the result is Unknown.
            var fileInfo = new byte[32];
            using (var fs = File.OpenRead(filePath))
            {
                fs.Read(fileInfo, 0, fileInfo.Length);
            }

            // check for .m4a version 1
            // https://stackoverflow.com/a/31198990

            if (fileInfo[4] == 'f' && fileInfo[5] == 't' && fileInfo[6] == 'y' && fileInfo[7] == 'p' && 
                fileInfo[8] == 'M' && fileInfo[9] == '4' && fileInfo[10] == 'A')
            {
                return AudioContainerFormat.M4A;
            }

            // check for .mp3 version 2.3
            // https://stackoverflow.com/a/14029065
            if (fileInfo[0] == 0xFF && fileInfo[1] == 0xFB)
            {
                return AudioContainerFormat.MP3;
            }
            // A second MP3 signature, tested only after the first one fails; either one is enough
            // to return MP3.
            if (fileInfo[0] == 0x49 && fileInfo[1] == 0x44 && fileInfo[2] == 0x33)
            {
                return AudioContainerFormat.MP3;
            }

            return AudioContainerFormat.Unknown;
        }
    }
}

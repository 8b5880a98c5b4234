// Stand-in plumbing for the outside LED controller: reads the multipart/form-data bodies that
// RestSharp 106 builds for the two file uploads the 020 code sends (pre-stored image,
// XxControllerCabinetController.cs:928-936; unico firmware upgrade, UServerAPI.cs:411-419).
using System;
using System.Collections.Generic;
using System.Text;

namespace StandIns
{
    /// <summary>
    /// One form field or file of a multipart body.
    /// </summary>
    internal sealed class MultipartPart
    {
        public string Name { get; set; }
        public string FileName { get; set; }
        public byte[] Data { get; set; }

        public string Text
        {
            get { return Encoding.UTF8.GetString(Data); }
        }
    }

    internal static class Multipart
    {
        /// <summary>
        /// Parts by field name. The boundary comes from the Content-Type header, or from the body's
        /// first line when the header has none. PostCabinetPreStoreImage adds a bare
        /// "Content-Type: multipart/form-data" header (XxControllerCabinetController.cs:936);
        /// RestSharp 106.15 replaces it with one that has the boundary, another client may not.
        /// </summary>
        public static Dictionary<string, MultipartPart> Parse(string contentType, byte[] body)
        {
            var parts = new Dictionary<string, MultipartPart>(StringComparer.OrdinalIgnoreCase);
            var boundary = BoundaryFromHeader(contentType) ?? BoundaryFromBody(body);
            if (boundary == null)
            {
                return parts;
            }

            var delimiter = Encoding.ASCII.GetBytes("--" + boundary);
            int position = IndexOf(body, delimiter, 0);
            while (position >= 0)
            {
                int start = position + delimiter.Length;
                // "--" right after a delimiter closes the body.
                if (start + 1 < body.Length && body[start] == '-' && body[start + 1] == '-')
                {
                    break;
                }
                start = SkipLineBreak(body, start);
                int next = IndexOf(body, delimiter, start);
                if (next < 0)
                {
                    break;
                }
                int end = next;
                if (end - 2 >= start && body[end - 2] == '\r' && body[end - 1] == '\n')
                {
                    end -= 2;
                }
                var part = ReadPart(body, start, end);
                if (part != null && part.Name != null)
                {
                    parts[part.Name] = part;
                }
                position = next;
            }
            return parts;
        }

        /// <summary>
        /// True when the body looks like multipart even though the header may say otherwise.
        /// </summary>
        public static bool LooksLikeMultipart(string contentType, byte[] body)
        {
            if (BoundaryFromHeader(contentType) != null)
            {
                return true;
            }
            var boundary = BoundaryFromBody(body);
            return boundary != null
                && IndexOf(body, Encoding.ASCII.GetBytes("Content-Disposition:"), 0) >= 0;
        }

        private static MultipartPart ReadPart(byte[] body, int start, int end)
        {
            var headerEnd = IndexOf(body, new byte[] { 13, 10, 13, 10 }, start);
            if (headerEnd < 0 || headerEnd > end)
            {
                return null;
            }
            var headers = Encoding.UTF8.GetString(body, start, headerEnd - start);
            var dataStart = headerEnd + 4;
            var data = new byte[Math.Max(0, end - dataStart)];
            Array.Copy(body, dataStart, data, 0, data.Length);

            var part = new MultipartPart { Data = data };
            foreach (var line in headers.Split(new[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries))
            {
                if (line.StartsWith("Content-Disposition:", StringComparison.OrdinalIgnoreCase))
                {
                    part.Name = Attribute(line, "name");
                    part.FileName = Attribute(line, "filename");
                }
            }
            return part;
        }

        /// <summary>
        /// The value of name="..." (or name=...) inside a header line.
        /// </summary>
        private static string Attribute(string line, string name)
        {
            foreach (var piece in line.Split(';'))
            {
                var pair = piece.Trim();
                if (pair.StartsWith(name + "=", StringComparison.OrdinalIgnoreCase))
                {
                    return pair.Substring(name.Length + 1).Trim().Trim('"');
                }
            }
            return null;
        }

        private static string BoundaryFromHeader(string contentType)
        {
            if (string.IsNullOrEmpty(contentType))
            {
                return null;
            }
            var value = Attribute(contentType, "boundary");
            return string.IsNullOrEmpty(value) ? null : value;
        }

        private static string BoundaryFromBody(byte[] body)
        {
            if (body == null || body.Length < 4 || body[0] != '-' || body[1] != '-')
            {
                return null;
            }
            int lineEnd = IndexOf(body, new byte[] { 13, 10 }, 0);
            if (lineEnd < 3)
            {
                return null;
            }
            return Encoding.ASCII.GetString(body, 2, lineEnd - 2);
        }

        private static int SkipLineBreak(byte[] body, int index)
        {
            if (index + 1 < body.Length && body[index] == '\r' && body[index + 1] == '\n')
            {
                return index + 2;
            }
            return index;
        }

        private static int IndexOf(byte[] haystack, byte[] needle, int start)
        {
            for (int i = start; i <= haystack.Length - needle.Length; i++)
            {
                int j = 0;
                while (j < needle.Length && haystack[i + j] == needle[j])
                {
                    j++;
                }
                if (j == needle.Length)
                {
                    return i;
                }
            }
            return -1;
        }
    }
}

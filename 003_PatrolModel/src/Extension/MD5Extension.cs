/*
 * Builds an uppercase hex MD5 digest of an input string with a suffix appended, defaulting to a
 * fixed GUID-style text; characters outside ASCII become '?' before hashing, so inputs differing
 * only there hash alike.
 */
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace PatrolModel.Extension
{
    public class MD5Extension
    {

        public static string ParseToMD5(string input, string guid = "{00000000-0000-0000-0000-000000000000}")
        {

            using (MD5 md5 = MD5.Create())
            {
                byte[] inputBytes = Encoding.ASCII.GetBytes(input + guid);
                byte[] hash = md5.ComputeHash(inputBytes);

                StringBuilder sb = new StringBuilder();
                for (int i = 0; i < hash.Length; i++)
                {
                    // X2 gives two uppercase hex digits per byte, so the 16-byte digest gives 32
                    // characters.
                    sb.Append(hash[i].ToString("X2"));
                }
                return sb.ToString();
            }

        }
    }
}

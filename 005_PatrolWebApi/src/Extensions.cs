/*
 * Turns any object's properties into query-string pairs so the object can be sent as request
 * parameters.
 */
using System.ComponentModel;
using System.Collections.Specialized;
using System.Reflection;

namespace PatrolWebApi
{
    public static class Extensions
    {
        public static NameValueCollection ToNameValueCollection<T>(this T dynamicObject)
        {
            NameValueCollection nvc = System.Web.HttpUtility.ParseQueryString(string.Empty);
            foreach (PropertyDescriptor descriptor in TypeDescriptor.GetProperties(dynamicObject))
            {
                var value = descriptor.GetValue(dynamicObject);
                // Null properties are skipped, so an object with Id=5 and Begin=null yields only
                // Id=5. Other values are written with their own ToString.
                if (value != null)
                {
                    nvc[descriptor.Name] = value.ToString();
                }
            }
            return nvc;
        }
    }
}

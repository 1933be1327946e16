/*
 * Reads an object's property value by reflection, walking a dotted path through recursive calls.
 */
using System;
using System.Reflection;

namespace PatrolClient.Utils
{
    public class ReflectionUtil
    {
        /// <summary>
        /// Get property value
        /// </summary>
        /// <param name="propName">property name, supports "foo.bar" format</param>
        public static Object GetProperty(Object obj, string propName)
        {
            // Null yields null, so a null intermediate in a path ends the lookup with null.
            if(obj == null)
            {
                return null;
            }
            string[] parts = propName.Split(new char[] { '.' }, 2);
            if(parts.Length == 1)
            {
                return obj.GetType().GetProperty(propName).GetValue(obj, null);
            }
            else
            {
                // For "Owner.Name" this reads Owner from obj, then reads Name (or the rest of a longer path) from that result.
                return ReflectionUtil.GetProperty(ReflectionUtil.GetProperty(obj, parts[0]), parts[1]);
            }
        }
    }
}

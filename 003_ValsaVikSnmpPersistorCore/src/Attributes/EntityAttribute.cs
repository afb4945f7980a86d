/*
 * Attribute that tags a class with a base OID string and a description, both null until set.
 */
using System;

namespace ValsaVik.Snmp.Persistor.Core.Attributes
{
    /// <summary>
    /// Only one instance may be applied to any given class.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public class EntityAttribute : Attribute
    {
        String boid;
        public String BaseOid { get { return boid; } set { boid = value; } }
        String desc;
        public String Description { get { return desc; } set { desc = value; } }
    }
}

/*
 * Serialization callback contract plus the kinds of serialized value, from Null and scalar types
 * to Data, Dict and Array; Unknown is 0.
 */
using System;
using System.Security;
using System.Security.Permissions;

namespace ZALRELIN.Serialization
{
    public interface ISerializationCallback
    {
        void OnSerialization(object sender);
    }

    public enum NSDataType
    {
        Unknown, 
        Null, 
        Boolean, 
        Integer, 
        Real, 
        Date, 
        String, 
        Data, 
        Dict, 
        Array
    }
}

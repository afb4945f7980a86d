/*
 * Shared empty Type array returned wherever no types need registering.
 */
using System;
using System.Collections.Generic;

namespace ValsaVik.MongoDb.Serialization.Utils
{
    static class StaticDefaults
    {
        static internal readonly IEnumerable<Type> EmptyTypeEnumerable = new Type[]{};
    }
}

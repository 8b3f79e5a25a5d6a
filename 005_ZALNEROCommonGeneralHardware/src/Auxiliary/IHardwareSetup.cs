/*
 * Holds named setup values of type object behind a string indexer, with ValueTypes giving each
 * name's Type, plus Load and Save.
 */
namespace ZALNERO.Common.GeneralHardware.Auxiliary
{
    using System;
    using System.Collections.Generic;

    public interface IHardwareSetup
    {
        IDictionary<string, Type> ValueTypes { get; }

        object this [string name] { get; set; }

        void Load();

        void Save();
    }
}

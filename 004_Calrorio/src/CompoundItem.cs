/*
 * One step of a boolean chain: it combines an incoming value with a BoolPresenter's value using
 * And or Or, either with the source as it is or with the source negated.
 */
using Calrorio.DataConnection;
using Calrorio.DataConnection.Presenter;
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.Serialization;
using UnityEngine.UI;

[Serializable]
public class CompoundItem
{
    public enum CompoundType
    {
        And,
        AndNot,
        Or,
        OrNot
    }

    public CompoundType type;
    public BoolPresenter source;

    public bool Process(bool value)
    {
        var result = value;
        // With no source, the input passes through unchanged, whatever the type.
        if(source == null)
        {
            return result;
        }

        switch (type)
        {
            case CompoundType.And:
                result = result && source.GetPropertyValue<bool>();
                break;
            case CompoundType.AndNot:
                result = result && !source.GetPropertyValue<bool>();
                break;
            // Short-circuiting applies: under Or or OrNot, a true input returns true without
            // reading the source. Example: input false, OrNot and source false give true.
            case CompoundType.Or:
                result = result || source.GetPropertyValue<bool>();
                break;
            case CompoundType.OrNot:
                result = result || !source.GetPropertyValue<bool>();
                break;
        }
        return result;
    }
}

/*
 * A serializable holder for a single currency amount, kept in a private serialized field and
 * exposed through a get/set property with no bounds check.
 */
using System;
using UnityEngine;

[Serializable]
public class ProgressionInstance
{
    #region SerializeFields
    [SerializeField]
    private int currency;
    #endregion
    #region Public Properties
    public int Currency
    {
        get { return currency; }
        set { currency = value; }
    }
    #endregion
}

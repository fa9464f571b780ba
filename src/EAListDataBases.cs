/*
 * Groups several list data entries under one parent GameObject, storing the passed array as given.
 */
using UnityEngine;

public class EAListDataBases : ListDataBase
{
    public GameObject parentObject;
    public ListDataBase[] datas;

    public EAListDataBases(GameObject parent, params ListDataBase[] items)
    {
        parentObject = parent;
        datas = items;
    }
}

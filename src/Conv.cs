/*
 * Declares an empty sealed class named Conv that holds no fields or methods.
 */
using System;
using System.Xml.Serialization;
using Object = UnityEngine.Object;
using UnityEngine;

public sealed class Conv
{
}

/*
 * A serializable class that declares no fields.
 */
using System;

[Serializable]
public class BundlesToLoadParametres
{
}

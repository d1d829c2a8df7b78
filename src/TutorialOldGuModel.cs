/*
 * Declares a serializable BaseModel type with no fields or members of its own.
 */
using System;
using UnityEngine;

[Serializable]
public class TutorialOldGuModel : BaseModel<TutorialOldGuModel>
{
}

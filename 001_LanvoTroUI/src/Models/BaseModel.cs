/*
 * Serializable model base that adds nothing to the shared core BaseModel.
 */
using Microsoft.AppCenter.Crashes;
using LanvoTro.UI.Platforms.Android;
using log4net;
using System;

namespace LanvoTro.UI.Models
{
    [Serializable]
    public class BaseModel : BrateRel.Shared.Core.BaseModel
    {

    }
}

/*
 * Carries a receiver card and the requested action between the cabinet library UI and its
 * handlers, with a callback for returning the updated card.
 */
namespace PDLayer.LibManage.UIModel
{
    using Nova.DMLayer.Object.ScanBoard;
    using System;

    public enum ActionPath
    {
        SameScreenAttributes,
        SameCabinetAttribute,
        SameReceiverCardAttribute,
        DifReceiverCardAttribute,
        Unknown
    }
    public class CabinetUIObject
    {
        public ReceiverCard CabinetInfo { get; set; }
        public ActionEnum ActionInt { get; set; }
        public string SelectFileName { get; set; }
        public bool IsReadParamFromScan { get; set; }= false;

        /// <summary>
        /// 箱体回调
        /// </summary>
        public Action<ReceiverCard> CabinetUpdateCallback { get; set; }
        /// <summary>
        /// 箱体选择
        /// </summary>
        public ActionPath ActionPathEnum { get; set; } = ActionPath.Unknown;

    }
}

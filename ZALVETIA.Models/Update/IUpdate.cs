using System.ServiceModel;

namespace ZALVETIA.Update.Interface
{
    /// <summary>
    /// 软件更新服务（终结点 CheckUpdate）
    /// </summary>
    [ServiceContract]
    public interface IUpdate
    {
        /// <summary>
        /// 服务端有比 version 更新的版本时返回 true
        /// </summary>
        [OperationContract]
        bool CheckNewProduct(string version);
    }
}

// 数据命名空间（GameCtrl 引用，目前没有成员）
namespace Data
{
}

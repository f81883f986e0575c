// 新手教学命名空间（GameScene 引用，目前没有成员）
namespace Tutorial
{
}

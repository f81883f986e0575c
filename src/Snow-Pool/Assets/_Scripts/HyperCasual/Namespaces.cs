// SwipeController names these framework namespaces; the game's own input and gameplay types are global.
namespace HyperCasual.Core { }
namespace HyperCasual.Gameplay { }

// Stand-in for third-party assets that src only imports with `using` (no type of them is referenced).
namespace AllIn1SpriteShader { }
namespace ArabicSupport { }
namespace SimpleJSON { }

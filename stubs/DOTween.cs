// Stands for the DOTween tweening library: src only names the namespace DG.Tweening in usings and calls nothing in it.
namespace DG.Tweening { internal static class Placeholder { } }

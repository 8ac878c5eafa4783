// Stand-in for DOTween, the tweening library: the menu imports its namespace and calls nothing in it.
namespace DG.Tweening { }

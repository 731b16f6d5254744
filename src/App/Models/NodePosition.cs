namespace App.Models
{
    /// <summary>
    /// Plain data holder; the constructor stores each argument as given and does no range checking
    /// between ObjectIndex, LineSize and LinesCount.
    /// </summary>
    public class NodePosition
    {
        //line index in the specific EffectiveLine
        public int LineIndex;

        //amount of hexes in the specific EffectiveLine
        public int LineSize;
        
        //amount of lines to be counted
        public int LinesCount;

        //index of the node in the specific line
        public int ObjectIndex;

        //index of effective line
        public int EffectiveLineIndex;

        public NodePosition(int lineIndex, int objectIndex, int lineSize, int linesCount, int effectiveLineIndex)
        {
            EffectiveLineIndex = effectiveLineIndex;
            LineIndex = lineIndex;
            ObjectIndex = objectIndex;
            LineSize = lineSize;
            LinesCount = linesCount;
        }
    }
}

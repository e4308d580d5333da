namespace CalculatorCoreModule
{
    /// <summary>
    /// Типы отображения 3D графиков
    /// </summary>
    public enum DiagramStyle
    { POLYGON, POINTS }
    /// <summary>
    /// Типы итераций по графу
    /// </summary>
    public enum Hand
    { LEFT, RIGHT, MIDDLE, NEXT, END}
    /// <summary>
    /// Точка на плоскости
    /// </summary>
    public struct Vertex
    {
        /// <summary>
        /// Номер
        /// </summary>
        public string name;
        /// <summary>
        /// Абцисса
        /// </summary>
        public float x;
        /// <summary>
        /// Ордината
        /// </summary>
        public float y;
    }
    /// <summary>
    /// Ребро графа (пара точек и вес ребра)
    /// </summary>
    public struct Line
    {
        /// <summary>
        /// Номер
        /// </summary>
        public int key;
        /// <summary>
        /// Вес
        /// </summary>
        public double w;
        /// <summary>
        /// Первая точка
        /// </summary>
        public int v1;
        /// <summary>
        /// Вторая точка
        /// </summary>
        public int v2;
    }
}

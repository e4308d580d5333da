namespace CalculatorCoreModule
{
    /// <summary>
    /// Типы токенов
    /// </summary>
    public enum ElementType
    { VARIABLE, CONSTANT, OPERATOR, FUNCTION }

    /// <summary>
    /// Возможные типы выражений
    /// </summary>
    public enum Expression
    { BLOCK, NUMBER, ID, NONE, ARGS, OTHER }

    /// <summary>
    /// Узел дерева разбора формулы
    /// </summary>
    public class TreeElement
    {
        /// <summary>
        /// Левое и правое поддеревья (аргументы функции)
        /// </summary>
        public TreeElement l, r;
        /// <summary>
        /// Тип узла
        /// </summary>
        public ElementType type = ElementType.VARIABLE;
        /// <summary>
        /// Знак операции
        /// </summary>
        public char sign;
        /// <summary>
        /// Значение константы
        /// </summary>
        public double Value;
        /// <summary>
        /// Имя функции или переменной
        /// </summary>
        public string name = "";

        /// <summary>
        /// Создает узел функции
        /// </summary>
        /// <param name="name">Имя функции</param>
        /// <param name="l">Первый аргумент</param>
        /// <param name="r">Второй аргумент</param>
        public static TreeElement NewFunction(string name, TreeElement l, TreeElement r)
        {
            TreeElement res = new TreeElement();
            res.type = ElementType.FUNCTION;
            res.name = name;
            res.l = l;
            res.r = r;
            return res;
        }

        /// <summary>
        /// Создает узел переменной
        /// </summary>
        /// <param name="name">Имя переменной</param>
        public static TreeElement NewVariable(string name)
        {
            TreeElement res = new TreeElement();
            res.name = name;
            return res;
        }

        /// <summary>
        /// Создает узел числовой константы
        /// </summary>
        /// <param name="text">Запись числа</param>
        public static TreeElement NewConstant(string text)
        {
            TreeElement res = new TreeElement();
            res.type = ElementType.CONSTANT;
            if (!Formula.ParseNumericString(text, out res.Value))
                throw new System.Exception("Ошибка в формуле:Неверное число " + text);
            return res;
        }
    }
}

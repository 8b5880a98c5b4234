// Stand-in for the LiveCharts chart library (not served): the chart values are an observable
// collection, and a type's X/Y mapper is kept by type for the charts that plot it.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace LiveCharts
{
    public class ChartValues<T> : ObservableCollection<T>
    {
    }

    public enum SeriesOrientation
    {
        All
    }

    public static class Charting
    {
        static readonly Dictionary<Type, Tuple<object, SeriesOrientation>> mappers = new Dictionary<Type, Tuple<object, SeriesOrientation>>();

        public static void For<T>(object config, SeriesOrientation orientation = SeriesOrientation.All)
        {
            lock (mappers)
                mappers[typeof(T)] = Tuple.Create(config, orientation);
        }
    }
}

namespace LiveCharts.Configurations
{
    public class CartesianMapper<T>
    {
        public Func<T, double> XFunc { get; private set; }

        public Func<T, double> YFunc { get; private set; }

        public CartesianMapper<T> X(Func<T, double> x)
        {
            XFunc = x;
            return this;
        }

        public CartesianMapper<T> Y(Func<T, double> y)
        {
            YFunc = y;
            return this;
        }
    }

    public static class Mappers
    {
        public static CartesianMapper<T> Xy<T>()
        {
            return new CartesianMapper<T>();
        }
    }
}

using System;
using System.Collections.Generic;
using JalvaNex.Libraries.Utilities.Attributes;

namespace PelviDor.Mobile.Business.Entities.Configuration {
  /// <summary>Tipos de datos que existen</summary>
  public enum ConfigurationKindEnum {
    /// <summary>Valores numéricos</summary>
    Numeric,
    /// <summary>Valores alfanumericos</summary>
    AlphaNumeric,
    /// <summary>Valores fecha y hora</summary>
    DateTime,
    /// <summary>Valores booleanos</summary>
    Boolean,
    /// <summary>Valores lista</summary>
    List,
    /// <summary>Valores numéricos de retraso en lectura continua</summary>
    NumericContinuousBarcodeDelay,
    /// <summary>Valor lista de menú main frecuentes</summary>
    ListFrequentMenus,
    /// <summary>Valores lista de dispositivos bluetooth</summary>
    ListBluetoothDevices,
    /// <summary>Valores numéricos de notificación de tiempo de vencimiento</summary>
    NumericDueNotification,
    /// <summary>Valores numéricos de timeout de lectura de código de barras</summary>
    NumericBarcodeTimeout,
    /// <summary>Valor numérico de tiempo de parada entre paradas en vehículos</summary>
    NumericVehiclesStopTime,
    /// <summary>Valor numérico del tiempo entre paradas en dos vehículos consecutivos para simular</summary>
    NumericVehicleTimeBetweenStops,
    /// <summary>Valor numérico de tiempo por bulto (en minutos) para planificación de ruta</summary>
    NumericPlannedRouteTimeByParcel,
    /// <summary>Valor numérico de tiempo por parada (en minutos) para planificación de ruta</summary>
    NumericPlannedRouteTimeByRouteStop,
    /// <summary>Valor numérico de hora de inicio de planificación de ruta</summary>
    NumericPlannedRouteStartTime,
    /// <summary>Valor numérico de factor de velocidad de planificación de ruta con furgoneta</summary>
    NumericRoutePlanningSpeedFactorSmallTruck,
    /// <summary>Valor numérico de factor de velocidad de planificación de ruta con coche</summary>
    NumericRoutePlanningSpeedFactorCar,
    /// <summary>Valor numérico de factor de velocidad de planificación de ruta con patinete</summary>
    NumericRoutePlanningSpeedFactorScooter,
    /// <summary>Valor numérico de factor de velocidad de planificación de ruta a pie</summary>
    NumericRoutePlanningSpeedFactorFoot,
    /// <summary>Valor numérico de factor de velocidad de planificación de ruta con bicicleta</summary>
    NumericRoutePlanningSpeedFactorBike,

        // Names the other parts use for this enum: a name set to another member stands for
        // that member (the callers set and read it under both names); the rest follow on.
        Date = 20,
        ContinuousBarcodeReader = 21,
        FrequentsMenusConfigurator = 22,
        BluetoothDevicesList = 23,
        CollapseRangeHours = 24,
        BarcodeReadingTimeout = 25,
        VehiclesTimeBetweenStops = 26,
        VehicleStopTime = 27,
        PlannedRouteTimeByParcel = 28,
        PlannedRouteTimeByRouteStop = 29,
        PlannedRouteStartTime = 30,
        RoutePlanningSpeedFactorSmallTruck = 31,
        RoutePlanningSpeedFactorCar = 32,
        RoutePlanningSpeedFactorFoot = 33,
        RoutePlanningSpeedFactorScooter = 34,
        RoutePlanningSpeedFactorBike = 35,
        ConfigurationSimpleList = 36,
        ConfigurationNumericContinuousBarcodeDelay = 37,
        ConfigurationFrequentMenusList = 38,
        ConfigurationBluetoothDevicesList = 39,
        ConfigurationNumericDueInterval = 40,
        ConfigurationNumericBarcodeTimeout = 41,
        ConfigurationNumericVehiclesTimeBetweenStops = 42,
        ConfigurationNumericVehiclesStopTime = 43,
        ConfigurationNumericPlannedRouteTimeByParcel = 44,
        ConfigurationNumericPlannedRouteTimeByBigParcel = 45,
        ConfigurationNumericPlannedRouteTimeByRouteStop = 46,
        ConfigurationNumericRoutePlanningSpeedFactorSmallTruck = 47,
        ConfigurationNumericRoutePlanningSpeedFactorCar = 48,
        ConfigurationNumericRoutePlanningSpeedFactorScooter = 49,
        ConfigurationNumericRoutePlanningSpeedFactorFoot = 50,
        ConfigurationNumericRoutePlanningSpeedFactorBike = 51,
        NumericBarcodeDelay = 52,
        FrequentMenus = 53,
        BluetoothDevices = 54,
        NumericDuoNotification = 55,
        BarcodeTimeout = 56,
        StopTime = 57,
        TimeBetweenStops = 58,
        RadioButtonList = 59,
        Seconds = 60,
        Integer = 61,
        Range = 62,
        CheckBox = 63,
        Local = 64,
        LocalAndStorage = 65,
        NonRangeList = 66,
        Time = 67,
        TimeNeeded = 68,
        Speed = 69,
        ComboList = 70,
        RadioButton = 71,
        ChoicesWithConstraint = 72,
        NumbersWithConstraint = 73,
        NumbersWithConstraintForVehicles = 74,
        DecimalNumbersWithConstraintForVehicles = 75,
    }
}

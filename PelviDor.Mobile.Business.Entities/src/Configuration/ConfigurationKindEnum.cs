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

        // Names the other parts use for this enum: each stands for the member of the kind of
        // setting it names (015's settings set their kind under these names, 012's factory and
        // configuration screen read it under others).
        Date = DateTime,
        ContinuousBarcodeReader = NumericContinuousBarcodeDelay,
        FrequentsMenusConfigurator = ListFrequentMenus,
        BluetoothDevicesList = ListBluetoothDevices,
        CollapseRangeHours = NumericDueNotification,
        BarcodeReadingTimeout = NumericBarcodeTimeout,
        VehiclesTimeBetweenStops = NumericVehicleTimeBetweenStops,
        VehicleStopTime = NumericVehiclesStopTime,
        PlannedRouteTimeByParcel = NumericPlannedRouteTimeByParcel,
        PlannedRouteTimeByRouteStop = NumericPlannedRouteTimeByRouteStop,
        PlannedRouteStartTime = NumericPlannedRouteStartTime,
        RoutePlanningSpeedFactorSmallTruck = NumericRoutePlanningSpeedFactorSmallTruck,
        RoutePlanningSpeedFactorCar = NumericRoutePlanningSpeedFactorCar,
        RoutePlanningSpeedFactorFoot = NumericRoutePlanningSpeedFactorFoot,
        RoutePlanningSpeedFactorScooter = NumericRoutePlanningSpeedFactorScooter,
        RoutePlanningSpeedFactorBike = NumericRoutePlanningSpeedFactorBike,
        ConfigurationSimpleList = List,
        ConfigurationNumericContinuousBarcodeDelay = NumericContinuousBarcodeDelay,
        ConfigurationFrequentMenusList = ListFrequentMenus,
        ConfigurationBluetoothDevicesList = ListBluetoothDevices,
        ConfigurationNumericDueInterval = NumericDueNotification,
        ConfigurationNumericBarcodeTimeout = NumericBarcodeTimeout,
        ConfigurationNumericVehiclesTimeBetweenStops = NumericVehicleTimeBetweenStops,
        ConfigurationNumericVehiclesStopTime = NumericVehiclesStopTime,
        ConfigurationNumericPlannedRouteTimeByParcel = NumericPlannedRouteTimeByParcel,
        ConfigurationNumericPlannedRouteTimeByBigParcel = 20,
        ConfigurationNumericPlannedRouteTimeByRouteStop = NumericPlannedRouteTimeByRouteStop,
        ConfigurationNumericRoutePlanningSpeedFactorSmallTruck = NumericRoutePlanningSpeedFactorSmallTruck,
        ConfigurationNumericRoutePlanningSpeedFactorCar = NumericRoutePlanningSpeedFactorCar,
        ConfigurationNumericRoutePlanningSpeedFactorScooter = NumericRoutePlanningSpeedFactorScooter,
        ConfigurationNumericRoutePlanningSpeedFactorFoot = NumericRoutePlanningSpeedFactorFoot,
        ConfigurationNumericRoutePlanningSpeedFactorBike = NumericRoutePlanningSpeedFactorBike,
        NumericBarcodeDelay = NumericContinuousBarcodeDelay,
        FrequentMenus = ListFrequentMenus,
        BluetoothDevices = ListBluetoothDevices,
        NumericDuoNotification = NumericDueNotification,
        BarcodeTimeout = NumericBarcodeTimeout,
        StopTime = NumericVehiclesStopTime,
        TimeBetweenStops = NumericVehicleTimeBetweenStops,
        // The kinds 015's settings name by how they are edited.
        RadioButtonList = List,
        Seconds = NumericBarcodeTimeout,
        Integer = NumericContinuousBarcodeDelay,
        Range = NumericDueNotification,
        CheckBox = Boolean,
        Local = 21,
        LocalAndStorage = List,
        NonRangeList = List,
        Time = NumericPlannedRouteStartTime,
        TimeNeeded = NumericPlannedRouteTimeByParcel,
        Speed = NumericPlannedRouteTimeByRouteStop,
        ComboList = List,
        RadioButton = Boolean,
        ChoicesWithConstraint = List,
        NumbersWithConstraint = Numeric,
        NumbersWithConstraintForVehicles = NumericVehiclesStopTime,
        DecimalNumbersWithConstraintForVehicles = NumericVehicleTimeBetweenStops,
    }
}

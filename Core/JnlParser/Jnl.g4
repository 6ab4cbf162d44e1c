// The journal (JNL) command language of the fatigue and ULS checks. Rules and labels follow the
// generated IJnlListener/IJnlVisitor; keywords follow what the command classes (062) compare and
// what the directives (130, 148) render. The generated JnlParser.cs and JnlLexer.cs beside this
// file are rebuilt from it (see README).
grammar Jnl;

options { caseInsensitive = true; }

command : statement* EOF ;

statement
    : defineStatement
    | assignStatement
    | createStatement
    | selectStatement
    | setStatement
    | fileStatement
    | runStatement
    ;

// ---------------------------------------------------------------- DEFINE
defineStatement : 'DEFINE' defineParams ;

defineParams
    : fatigueDamageToFile
    | fatigueResultsDump
    | timeHistoryFatigueTime
    | timeHistoryBucklingTimeDirective
    | timeHistoryYieldTimeDirective
    | bucklingGirderCheckSimplified
    | bucklingSupportType
    | yieldElementResultPoints
    | elementScreeningIntermediateOutput
    | beamSplit
    ;

fatigueDamageToFile : 'FATIGUE-DAMAGE-TO-FILE' fatigueDamageToFileParam ;
fatigueDamageToFileParam : timeSeriesOnFile filePrefix fileName fileFormat ;
timeSeriesOnFile : onOrOff ;

fatigueResultsDump
    : 'FATIGUE-RESULTS-DUMP'
      (fileNameParam | fileStatus | timeFatigueDamage | fatigueStressTimeSeries | timeSeriesStressRanges)?
    ;
fileNameParam : 'FILE-NAME' fileName ;
fileStatus : 'FILE-STATUS' fileStatusValue ;
timeFatigueDamage : 'TIME-FATIGUE-DAMAGE' timeStatusValue ;
fatigueStressTimeSeries : 'FATIGUE-STRESS-TIME-SERIES' fatigueStressTimeSeriesValue ;
timeSeriesStressRanges : 'TIME-SERIES-STRESS-RANGES' timeSeriesStressRangesValue ;
fatigueStressTimeSeriesValue : off | worstHotspot | allHotspots ;
timeSeriesStressRangesValue : off | sorted | unsorted ;
fileStatusValue : newOrOld ;
timeStatusValue : onOrOff ;
worstHotspot : 'WORST-HOTSPOT' ;
allHotspots : 'ALL-HOTSPOTS' ;

timeHistoryFatigueTime
    : 'TIME-HISTORY-FATIGUE-TIME'
      (unitTime | timeSeriesDuration | unitYear | targetFatigueLife | userTime)
      timeStart timeEnd timeStepInterval
    ;
timeHistoryBucklingTimeDirective : 'TIME-HISTORY-BUCKLING-TIME' unitTime? timeStart timeEnd timeStepInterval ;
timeHistoryYieldTimeDirective : 'TIME-HISTORY-YIELD-TIME' unitTime? timeStart timeEnd timeStepInterval ;
unitTime : 'UNIT-TIME' ;
timeSeriesDuration : 'TIME-SERIES-DURATION' ;
unitYear : 'UNIT-YEAR' ;
targetFatigueLife : 'TARGET-FATIGUE-LIFE' ;
userTime : 'USER-TIME' years ;
timeStart : Number ;
timeEnd : Number ;
years : Number ;
timeStepInterval : Number ;

bucklingGirderCheckSimplified : 'BUCKLING-GIRDER-CHECK-SIMPLIFIED' onOrOff ;
bucklingSupportType : 'BUCKLING-SUPPORT-TYPE' bucklingSupportTypeOption ;
bucklingSupportTypeOption : 'SHEARED' | 'SNIPED' | 'CONTINUOUS' ;
yieldElementResultPoints : 'YIELD-ELEMENT-RESULT-POINTS' yieldElementResultPointsOption ;
yieldElementResultPointsOption : 'ELEMENT-CENTROID' | 'ELEMENT-STRESS-POINTS' ;
elementScreeningIntermediateOutput
    : 'ELEMENT-SCREENING-INTERMEDIATE-OUTPUT' intermediateOutputLevel? intermediateOutputTextFormat?
    ;
intermediateOutputLevel
    : 'NONE' | 'ALL' | 'STRESS-RANGES-ONLY' | 'STRESS-HISTORIES-ONLY' | 'TURNING-POINT-HISTORIES-ONLY'
    ;
intermediateOutputTextFormat : 'CSV' | 'DAT' ;
beamSplit : 'BEAM-SPLIT' 'STRUCTURE' beamSplitStructureOption ;
beamSplitStructureOption : 'ALL-JOINTS' | 'ALL' ;

// ---------------------------------------------------------------- SELECT
selectStatement : 'SELECT' (selectSetElements | selectElements | selectLoadCase | selectCodeOfPractice) ;

selectSetElements : ('SET-ELEMENTS' | 'SET-ELEMENT') setSelectionName elementsSelectionParam ;
selectElements : 'ELEMENTS' elementsSelectionParam ;
elementsSelectionParam : elementSelectionType elementSelectionCriteria ;
elementSelectionType : only | include | exclude ;
elementSelectionCriteria
    : elementName
    | currentElement
    | allElements
    | elementSetName
    | elementGroup
    | elementsContainedInPlane
    | elementsContainedInVolume
    | elementsConnectedToNode
    | elementsOfElementType
    | elementsMatchingToMaterial
    | elementsMatchingToThickness
    | elementsMatchingToSnCurve
    ;

selectLoadCase : 'LOAD-CASE' loadCaseSelectionType loadCaseSelectionCriteria ;
loadCaseSelectionType : only | include | exclude ;
loadCaseSelectionCriteria : currentLoadCase | loadCaseName ;
loadCaseName : Identifier | Number | QuotedString ;
currentLoadCase : 'CURRENT' ;

elementSetName : 'SET' setName ;
elementGroup : 'GROUP' groupFirstElement groupLastElement groupElementStep? ;
elementsContainedInPlane : 'PLANE' nodes tolerance? ;
elementsContainedInVolume : 'VOLUME' xLowHighPair yLowHighPair zLowHighPair ;
elementsConnectedToNode : 'CONNECTED-TO-NODE' nodeId ;
elementsOfElementType : 'ELEMENT-TYPE' elementTypeName ;
elementsMatchingToMaterial : 'WITH-MATERIAL' materialName ;
elementsMatchingToThickness : 'WITH-THICKNESS' elementThickness ;
elementsMatchingToSnCurve : 'WITH-SN-CURVE' snCurveName ;
xLowHighPair : numberPair ;
yLowHighPair : numberPair ;
zLowHighPair : numberPair ;
groupFirstElement : Number ;
groupLastElement : Number ;
groupElementStep : Number ;
elementTypeName : Identifier | Number ;
setSelectionName : Identifier | Number ;
setName : Identifier | Number ;
nodeId : Number ;
materialName : Identifier | Number ;
elementThickness : Number ;
snCurveName : Identifier ;
numberPair : lowerPart higherPart ;
lowerPart : Number ;
higherPart : Number ;
only : 'ONLY' ;
include : 'INCLUDE' ;
exclude : 'EXCLUDE' ;
currentElement : 'CURRENT' ;
allElements : 'ALL' ;
nodes : Number Number Number ;
tolerance : Number ;

selectCodeOfPractice : 'CODE-OF-PRACTICE' codeOfPracticeName ;
codeOfPracticeName : 'NORSOK' | Identifier ;

// ---------------------------------------------------------------- RUN
runStatement : 'RUN' (runFatigueCheck | runBucklingCheck | runYieldCheck | runMemberCheck) ;

runFatigueCheck : 'FATIGUE-CHECK' runName runDescription runCalculationType runSaveResult? ;
runBucklingCheck
    : 'BUCKLING-CHECK' runName runDescription runBucklingCheckOption runBucklingType selCon? selLcs?
    ;
runYieldCheck : 'YIELD-CHECK' runName runDescription selCon? selLcs? ;
runMemberCheck : 'MEMBER-CHECK' (runName runDescription?)? memberCheckScope? ;
defaultPlaceholder : 'DEFAULT' | '*' ;
selCon : 'SEL-CON' ;
selLcs : defaultPlaceholder | 'CURRENT' | 'ALL' ;
runBucklingCheckOption : defaultPlaceholder | 'REGULAR' | 'SIMPLIFIED' ;
runBucklingType : defaultPlaceholder | 'PLATE' | 'COLUMN' ;
runName : Identifier | Number ;
runDescription : 'NONE' | QuotedString | Identifier ;
memberCheckElementSelection : 'MEMBERS' memberCheckSelectionType memberCheckSetName ;
memberCheckLoadCaseSelection : 'LOAD-CASES' memberCheckSelectionType memberCheckSetName ;
memberCheckSelectionType : only | include | exclude ;
memberCheckSetName : 'ALL' | Identifier | Number ;
memberCheckScope : memberCheckElementSelection memberCheckLoadCaseSelection? ;
runCalculationType
    : 'HOTSPOT-FATIGUE-CHECK'
    | 'HOTSPOT-PLATE'
    | 'HOTSPOT-MULTIAXIAL'
    | 'HOTSPOT-PLATE-MULTIDIR'
    | 'ELEMENT-FATIGUE-CHECK'
    | 'SCREENING'
    | 'ELEMENT-SCREENING'
    ;
runSaveResult : 'YES' | 'NO' ;

// ---------------------------------------------------------------- CREATE
createStatement
    : 'CREATE'
      ( createFatigueCheckPoints
      | createSnCurve
      | createWaveSpreadingFunction
      | createWaveStatistics
      | createWeldNormalLine
      | createElementScreeningCheckpointSet
      )
    ;

createFatigueCheckPoints : 'FATIGUE-CHECK-POINTS' (elementCheck | hotspotCheck) ;
elementCheck
    : 'ELEMENT-CHECK'
      ( elementStressPoints
      | elementSurfaces
      | elementCorners
      | centreStressPoints
      | centreSurfacePoints
      | elementMiddlePlane
      | elementMembrane
      | centroidElement
      | centroidMembrane
      )
    ;
hotspotCheck
    : 'HOTSPOT-CHECK' hotspotSelectionType hotspotName hotspotDescription hotspotPointIdentification
      hotspotAuxiliaryPoint? coordinateSystem?
    ;
hotspotSelectionType : only | include | exclude ;
hotspotName : Identifier | Number | '*' ;
hotspotDescription : 'NONE' | QuotedString ;
hotspotPointIdentification : pointIdentification (pointIdentification pointIdentification?)? ;
pointIdentification
    : identificationTypeNode
    | identificationTypeCoordinates
    | identificationTypeElementCoordinates
    ;
identificationTypeNode : 'NODE' externalElementNumber externalNodeNumber ;
identificationTypeCoordinates
    : 'COORDINATES' externalElementNumber hotspotXCoordinate hotspotYCoordinate hotspotZCoordinate
    ;
identificationTypeElementCoordinates
    : 'ELEMENT-COORDINATES' externalElementNumber xiCoordinate yiCoordinate ziCoordinate
    ;
hotspotAuxiliaryPoint : hotspotAuxiliaryPointType ;
hotspotAuxiliaryPointType : skipAuxiliaryPoint | enterAuxiliaryPoint ;
skipAuxiliaryPoint : 'SKIP' ;
enterAuxiliaryPoint : 'ENTER' enterAuxiliaryPointType ;
enterAuxiliaryPointType : externalNodeAuxiliaryPoint | coordinatesAuxiliaryPoint ;
externalNodeAuxiliaryPoint : 'NODE' externalNodeNumber ;
coordinatesAuxiliaryPoint : 'COORDINATES' xCoordinate yCoordinate zCoordinate ;
externalElementNumber : Number ;
hotspotXCoordinate : Number ;
hotspotYCoordinate : Number ;
hotspotZCoordinate : Number ;
externalNodeNumber : Number ;
xiCoordinate : Number ;
yiCoordinate : Number ;
ziCoordinate : Number ;
xCoordinate : Number ;
yCoordinate : Number ;
zCoordinate : Number ;

elementStressPoints : 'ELEMENT-STRESS-POINTS' checkPointsSelectionType? coordinateSystem? ;
elementSurfaces : 'ELEMENT-SURFACES' checkPointsSelectionType? coordinateSystem? ;
elementCorners : 'ELEMENT-CORNERS' checkPointsSelectionType? coordinateSystem? ;
centreStressPoints : 'CENTRE-STRESS-POINTS' checkPointsSelectionType? coordinateSystem? ;
centreSurfacePoints : 'CENTRE-SURFACE-POINTS' checkPointsSelectionType? coordinateSystem? ;
elementMiddlePlane : 'ELEMENT-MIDDLE-PLANE' coordinateSystem? ;
elementMembrane : 'ELEMENT-MEMBRANE' coordinateSystem? ;
centroidElement : 'CENTROID-ELEMENT' coordinateSystem? ;
centroidMembrane : 'CENTROID-MEMBRANE' coordinateSystem? ;
checkPointsSelectionType : bothSides | negativeZSide | positiveZSide ;
coordinateSystem : currentSuperElement | topLevelSuperElement ;
bothSides : 'BOTH-SIDES' ;
negativeZSide : 'NEGATIVE-Z-SIDE' ;
positiveZSide : 'POSITIVE-Z-SIDE' ;
currentSuperElement : 'THIS-LEVEL' ;
topLevelSuperElement : 'TOP-LEVEL' ;

createSnCurve : 'SN-CURVE' snName Number* ;
createWaveSpreadingFunction : 'WAVE-SPREADING-FUNCTION' Identifier Number* ;
createWaveStatistics : 'WAVE-STATISTICS' Identifier Number* ;

createWeldNormalLine : 'WELD-NORMAL-LINE' weldNormalLineName weldNormalLineCoordinates? ;
weldNormalLineCoordinates : 'COORDINATES' x1 y1 z1 x2 y2 z2 ;
weldNormalLineName : Identifier | Number ;
x1 : Number ;
y1 : Number ;
z1 : Number ;
x2 : Number ;
y2 : Number ;
z2 : Number ;

createElementScreeningCheckpointSet
    : 'ELEMENT-SCREENING-CHECKPOINT-SET' checkpointSetName checkpointIdToken*
    ;
checkpointSetName : Identifier | Number ;
checkpointIdToken : Number | NumberRange | 'ALL' ;

// ---------------------------------------------------------------- ASSIGN
assignStatement
    : 'ASSIGN'
      ( snCurve
      | snCurveSorted
      | hotspotSnCurve
      | stressTypeKFactors
      | hotspotStressTypeKFactors
      | materialFactorDirective
      | bucklingLoadFactorsDirective
      | yieldStressFactorDirective
      | effectiveWidthMethodDirective
      | elementScreeningMethodDirective
      | elementScreeningSectorMethodDirective
      | weldNormalLineToElement
      | weldNormalLineToCheckpointSet
      )
    ;

elementScreeningMethodDirective : 'ELEMENT-SCREENING-METHOD' ElementScreeningMethodType ;
elementScreeningSectorMethodDirective : 'ELEMENT-SCREENING-SECTOR-METHOD' ElementScreeningSectorMethodType ;
snCurve : 'SN-CURVE' elementName snName ;
snCurveSorted : 'SN-CURVE-SORTED' elementName snName snCurveSelectionType ;
hotspotSnCurve : 'HOTSPOT-SN-CURVE' hotspotSnCurveLevel hotspotSnCurveAlgorithm snName ;
hotspotSnCurveLevel : 'HIGH' | 'LOW' ;
hotspotSnCurveAlgorithm : 'HOTSPOT-MULTIAXIAL' ;
stressTypeKFactors : ('STRESS-TYPE-K-FACTOR' | 'STRESS-TYPE-K-FACTORS') elementName stressConcentrationFactors ;
hotspotStressTypeKFactors
    : ('HOTSPOT-STRESS-TYPE-K-FACTOR' | 'HOTSPOT-STRESS-TYPE-K-FACTORS') nodeName stressConcentrationFactors
    ;
snCurveSelectionType : selectionType | melvenixSelectionType ;
melvenixSelectionType : 'MELVENIX' classification ;
stressConcentrationFactors : Number+ ;
classification : Identifier | Number ;
selectionType : Identifier ;
snName : Identifier ;
weldNormalLineToElement : 'WELD-NORMAL-LINE-TO-ELEMENT' elementName weldNormalLineName ;
weldNormalLineToCheckpointSet
    : 'WELD-NORMAL-LINE-TO-ELEMENT-SCREENING-CHECKPOINT-SET' checkpointSetTarget weldNormalLineName
    ;
checkpointSetTarget : 'DEFAULT' | Identifier | Number ;
materialFactorDirective : 'MATERIAL-FACTOR' materialFactorValue ;
materialFactorValue : Number ;
bucklingLoadFactorsDirective : 'BUCKLING-LOAD-FACTORS' factorG factorQ factorE factorD factorP ;
factorG : Number ;
factorQ : Number ;
factorE : Number ;
factorD : Number ;
factorP : Number ;
yieldStressFactorDirective : 'YIELD-STRESS-FACTOR' elementName? yieldStressFactorValue ;
yieldStressFactorValue : Number ;
effectiveWidthMethodDirective : 'EFFECTIVE-WIDTH-METHOD' effectiveWidthMethodValue ;
effectiveWidthMethodValue : Number ;

// ---------------------------------------------------------------- shared values
filePrefix : QuotedString | Identifier ;
fileName : QuotedString | Identifier ;
fileFormat : Identifier | 'CSV' | 'DAT' ;
elementName : 'DEFAULT' | Identifier | Number ;
nodeName : 'DEFAULT' | Identifier | Number ;
onOrOff : on | off ;
newOrOld : new | old ;
on : 'ON' ;
off : 'OFF' ;
new : 'NEW' ;
old : 'OLD' ;
sorted : 'SORTED' ;
unsorted : 'UNSORTED' ;

// ---------------------------------------------------------------- FILE
fileStatement : 'FILE' (exitModule | openFile | transferSuperElement) ;
exitModule : 'EXIT' ;
openFile : 'OPEN' fileType (filePrefix fileName?)? ;
transferSuperElement : 'TRANSFER' superElement superElementName loadSetName description ;
fileType : sinDirectAccess | capacityModel ;
sinDirectAccess : 'SIN-DIRECT-ACCESS' ;
capacityModel : 'CAPACITY-MODEL' ;
superElement : Number ;
superElementName : Identifier | Number ;
loadSetName : Identifier | Number ;
description : 'NONE' | QuotedString | Identifier ;

// ---------------------------------------------------------------- SET
setStatement
    : 'SET' (csvSeparator | writeToCsv | useWeldNormalLine | sectorAngle | elementScreeningCheckpointSet)
    ;
csvSeparator : 'CSV-SEPARATOR' separatorValue ;
separatorValue : QuotedString | ';' | ',' | '|' ;
writeToCsv : 'WRITE-TO-CSV' option? ;
option : on | off | Identifier ;
useWeldNormalLine : 'ELEMENT-SCREENING-USE-WELD-NORMAL-LINE' weldNormalLineOption? ;
weldNormalLineOption : on | off | Identifier ;
sectorAngle : 'ELEMENT-SCREENING-SECTOR-ANGLE' sectorAngleValue ;
sectorAngleValue : Number | Identifier ;
elementScreeningCheckpointSet : 'ELEMENT-SCREENING-CHECKPOINT-SET' checkpointSetNameValue ;
checkpointSetNameValue : Identifier | Number ;

// ---------------------------------------------------------------- tokens
ElementScreeningMethodType : 'SCREENING2D' | 'MAX-PRINCIPAL-STRESS' ;
ElementScreeningSectorMethodType : 'AREA' | 'SECTOR' ;
NumberRange : [0-9]+ '-' [0-9]+ ;
Number : [+-]? ([0-9]+ ('.' [0-9]*)? | '.' [0-9]+) ('E' [+-]? [0-9]+)? ;
Identifier : [A-Z_*?] [A-Z0-9_\-.*?/\\:]* ;
QuotedString : '\'' ~['\r\n]* '\'' ;
Comment : '%' ~[\r\n]* -> skip ;
WhiteSpace : [ \t\r\n]+ -> skip ;
ErrorCharacter : . ;

// Stand-in for the Google Maps JavaScript API, whose servers cannot be reached here: only what the map
// page calls. A place is its address text. It draws nothing: each thing the page asks of the map is
// written as one line to standard output.
var google = { maps: {} };

google.maps.UnitSystem = { METRIC: 'METRIC', IMPERIAL: 'IMPERIAL' };
google.maps.TravelMode = { DRIVING: 'DRIVING' };
google.maps.GeocoderStatus = { OK: 'OK', ZERO_RESULTS: 'ZERO_RESULTS' };
google.maps.DirectionsStatus = { OK: 'OK' };

google.maps.Map = function (element, options) {
    this.element = element;
    this.center = options && options.center;
};
google.maps.Map.prototype.setCenter = function (position) {
    this.center = position;
    console.log('Map centred on ' + position);
};

// An overlay is drawn while it has a map; onAdd and onRemove write what was drawn.
function Overlay() {
}
Overlay.prototype.setMap = function (map) {
    if (this.map && !map) this.onRemove();
    if (!this.map && map) { this.map = map; this.onAdd(); }
    this.map = map;
};

google.maps.Marker = function (options) {
    this.position = options.position;
    this.title = options.title;
    this.setMap(options.map);
};
google.maps.Marker.prototype = new Overlay();
google.maps.Marker.prototype.onAdd = function () {
    console.log('Marker placed: ' + this.title + ' at ' + this.position);
};
google.maps.Marker.prototype.onRemove = function () {
    console.log('Marker removed: ' + this.title + ' at ' + this.position);
};

google.maps.TrafficLayer = function () {
};
google.maps.TrafficLayer.prototype = new Overlay();
google.maps.TrafficLayer.prototype.onAdd = function () {
    console.log('Traffic shown');
};

google.maps.DirectionsRenderer = function (options) {
    this.setMap(options && options.map);
};
google.maps.DirectionsRenderer.prototype = new Overlay();
google.maps.DirectionsRenderer.prototype.setDirections = function (result) {
    this.directions = result;
    if (this.map) this.onAdd();
};
google.maps.DirectionsRenderer.prototype.onAdd = function () {
    if (!this.directions) return;
    var route = this.directions.routes[0];
    var stops = [route.legs[0].start_address];
    for (var i = 0; i < route.legs.length; i++) stops.push(route.legs[i].end_address);
    console.log('Route: ' + stops.join(' > ') + ' (' + this.directions.request.unitSystem + ')');
};
google.maps.DirectionsRenderer.prototype.onRemove = function () {
    console.log('Route cleared');
};

// Finds any address that has text; its formatted address folds each run of white space to one space.
google.maps.Geocoder = function () {
};
google.maps.Geocoder.prototype.geocode = function (request, callback) {
    var address = String(request.address || '');
    if (!/\S/.test(address)) {
        callback([], google.maps.GeocoderStatus.ZERO_RESULTS);
        return;
    }
    var formatted = address.replace(/\s+/g, ' ');
    callback([{ formatted_address: formatted, geometry: { location: formatted } }], google.maps.GeocoderStatus.OK);
};

// A route goes through the request's stops in order, one leg between each two.
google.maps.DirectionsService = function () {
};
google.maps.DirectionsService.prototype.route = function (request, callback) {
    var stops = [request.origin];
    var waypoints = request.waypoints || [];
    for (var i = 0; i < waypoints.length; i++) stops.push(waypoints[i].location);
    stops.push(request.destination);
    var legs = [];
    for (var j = 1; j < stops.length; j++) legs.push({ start_address: String(stops[j - 1]), end_address: String(stops[j]) });
    callback({ request: request, routes: [{ legs: legs }] }, google.maps.DirectionsStatus.OK);
};

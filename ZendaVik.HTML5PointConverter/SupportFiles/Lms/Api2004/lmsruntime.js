// LMS runtime of SCORM 2004 packages. loadSCO starts the player and the LMS session; unloadSCO
// records the status and ends the session. Without an LMS only the player runs.
var lmsApi = null;

function loadSCO() {
    $(window).resize(resizer);
    $(window).bind('load', atload);
    $(document).ready(resizer);
    lmsApi = getAPI();
    if (lmsApi) {
        lmsApi.Initialize('');
    }
}

function unloadSCO(status) {
    if (lmsApi) {
        lmsApi.SetValue('cmi.completion_status', status);
        lmsApi.Commit('');
        lmsApi.Terminate('');
        lmsApi = null;
    }
    return true;
}

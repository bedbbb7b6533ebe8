// HTML5Point player effects: runs each slide's schedule from anima. A slide entry holds t (the
// transition: i its time in ms, c its effect when it has one, n:1 to start the first group by
// itself), a (1: auto mode) and c (the effect groups c0, c1, ...: i the group's time in ms, then
// its effects). An effect holds c0 its target, c1 its delay, c2 its duration, c4 its kind (1
// entrance, 2 exit, 3 emphasis, 4 motion path, 5 video, 8 audio, 'n' a wait), c5 its name or
// media action, c6 its sound or media id, and e0, e3 how its target is addressed.
var grp = 0;        // next effect group of the current slide
var timer = null;   // pending automatic step
var paused = false; // auto mode paused by playt()

function slideEntry() {
    return anima['s' + cur];
}

// Shows slide n with its transition, its animated parts reset, and starts it as its schedule says.
function startSlide(n) {
    var entry = anima['s' + n], slide = $('#s' + n + 's0');
    clearTimeout(timer);
    grp = 0;
    slide.find('.DC0').stop(true).css('opacity', 0);
    slide.find('.DC1').stop(true).css('opacity', 1);
    slide.css('opacity', 1).show();
    var wait = typeof entry.t.c == 'object' ? entry.t.i : 0;
    if (wait) slide.css('opacity', 0).animate({ opacity: 1 }, wait);
    if (entry.t.n == 1) timer = setTimeout(function () { autoStep(n); }, wait);
}

// Runs the next group of the current slide; false when none is left.
function runNextGroup() {
    var group = slideEntry().c ? slideEntry().c['c' + grp] : null;
    if (!group) return false;
    clearTimeout(timer);
    grp++;
    for (var k = 0; group['c' + k]; k++) runEffect(group['c' + k]);
    if (slideEntry().a == 1 && !paused) {
        var n = cur;
        timer = setTimeout(function () { autoStep(n); }, group.i);
    }
    return true;
}

// An automatic step on slide n: the next group, or in auto mode the next slide.
function autoStep(n) {
    if (n != cur || paused) return;
    if (!runNextGroup() && slideEntry().a == 1 && cur < gv.t) go(cur + 1);
}

// Pauses and resumes auto mode.
function playt() {
    paused = !paused;
    clearTimeout(timer);
    if (!paused && cur > 0 && slideEntry().a == 1) {
        var n = cur;
        timer = setTimeout(function () { autoStep(n); }, 1000);
    }
}

// The elements an effect animates.
function effectTargets(effect) {
    var base = '#s' + cur + 's', shape = parseInt(effect.c0, 10), ids = [];
    if (effect.e0 == 1 || effect.e0 == 4 || (effect.e0 == 3 && !effect.e3)) {
        ids.push($(base + shape + 'c').length ? base + shape + 'c' : base + shape);
    }
    $.each(effect.e3 || [], function (i, p) {
        ids.push('#' + p + 'c', '[id^="' + p + 'b"][id$="c"]');
    });
    return $(ids.join(','));
}

function runEffect(effect) {
    setTimeout(function () {
        var targets = effectTargets(effect);
        if (effect.c6 && effect.c4 < 5) playSound(effect.c6);
        if (effect.c4 == 1) {
            targets.stop(true).css('opacity', 0).animate({ opacity: 1 }, effect.c2);
        } else if (effect.c4 == 2) {
            targets.stop(true).animate({ opacity: 0 }, effect.c2);
        } else if (effect.c4 == 3 || effect.c4 == 4) {
            targets.css('opacity', 1);
        } else if (effect.c4 == 5 || effect.c4 == 8) {
            mediaAction($('#' + (effect.c4 == 5 ? effect.c6 : effect.c6.substring(1))).find('video, audio')[0], effect.c5);
        }
    }, effect.c1 || 0);
}

// Plays (5, 8), pauses (6, 9) or stops (7, 0) a video or audio element.
function mediaAction(media, action) {
    if (!media) return;
    if (action == 5 || action == 8) {
        $(media).show();
        media.play();
    } else {
        media.pause();
        if (action == 7 || action == 0) media.currentTime = 0;
    }
}

// Plays an effect's sound, a<n>.mp3 or .ogg.
function playSound(name) {
    var sound = new Audio();
    sound.src = gv.a + '/' + name + (sound.canPlayType('audio/mpeg') ? '.mp3' : '.ogg');
    sound.play();
}
